/*
 * A settings page view model that shows a user's premium status and sells the premium upgrade as
 * an in-app purchase. LoadData loads the account first, then asks the store for the default
 * premium product only while no subscription counts as valid, and finally re-raises every property
 * so the bound computed values are read again. Upgrade buys that product, posts the purchase to
 * the repository and reloads the account. Restore either refreshes the page or offers to log out
 * and go to login. Most properties are computed on read from IsLoading,
 * AccountService.PremiumEnabled, ProductInfo and the loaded account.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Chance.MvvmCross.Plugins.UserInteraction;
using Common.Core.Models;
using Common.Core.Services;
using Common.Core.ViewModels;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels.Items;
using System.Windows.Input;
using System.Net;

namespace Soltanix.Mobile.Core.ViewModels.Settings
{
    public class PremiumViewModel : BasePageViewModel, ISettingsViewModel
    {
        private readonly IInAppPurchaseRepository _inAppPurchaseRepository;
        private readonly IAccountService _accountService;
        private readonly ISettings _settings;
        private readonly IUserInteraction _userInteraction;

        private Account _account;
        private IInAppPurchase _inAppPurchase;
        private InAppPurchase _inAppPurchaseItem;
        private string _somethingWentWrong;

        /// <summary>
        /// Only the analytics and account service are injected; the purchase, settings, dialog and
        /// repository services are resolved from the Mvx container when the view model is built.
        /// </summary>
        public PremiumViewModel(IAnalytics analytics, IAccountService accountService)
            : base(analytics)
        {
            _accountService = accountService;
            _inAppPurchase = Mvx.Resolve<IInAppPurchase>();
            _settings = Mvx.Resolve<ISettings>();
            _userInteraction = Mvx.Resolve<IUserInteraction>();
            _inAppPurchaseRepository = Mvx.Resolve<IInAppPurchaseRepository>();
        }

        public async Task Init()
        {
            // The page view is tracked only after loading finishes, and only on phones.
            await LoadData();

            if (_settings.IsPhone)
            {
                Analytics.TrackPageView(this);
            }
        }

        public async Task LoadData()
        {
            // The account comes first, as the subscription and picture properties read it.
            try
            {
                await _accountService.Load();
                _account = _accountService.Account;
            }
            catch (UnauthorizedAccessException unauthorizedAccessException)
            {
                // Navigation to login happens only when HandleUnauthorizedAccess returns true; in
                // either case execution goes on to the product request.
                if (this.HandleUnauthorizedAccess(unauthorizedAccessException))
                {
                    ShowViewModel<LoginRegisterViewModel>();
                }
            }
            catch (WebException webException)
            {
                this.HandleWebException(webException);
            }

            // Product data is fetched only when no valid subscription exists. Any failure is
            // swallowed and ProductInfo keeps its earlier value, which is null on a first load, so
            // ProductAvailable and ReadyToBuy read false.
            if (!HasValidAppOrWebSubscription)
            {
                try
                {
                    var products = await _inAppPurchase.RequestProductData(new List<string> { Constants.DefaultPremiumInAppProductIdentifier });
                    ProductInfo = new ObservableCollection<InAppProduct>(products);
                }
                catch
                {
                }
            }

            // The computed properties have no change notifications of their own, so this call
            // makes the bindings read them again.
            RaiseAllPropertiesChanged();
        }

        public string Caption
        {
            get { return CoreResources.SettingsPremium; }
        }

        public string ProfilePictureUrl
        {
            get
            {
                // A new UserViewModel is built on every read so that its picture URL logic can be
                // reused for the loaded account.
                var userViewModel = new UserViewModel(_account, Mvx.Resolve<IUserRepository>());
                return userViewModel.ProfilePictureUrl;
            }
        }

        public string SubscriptionExpiresAt
        {
            get
            {
                // Shows the later of the web subscription end and the purchase expiration. For
                // example, an account valid until 01.03 and a purchase expiring 15.04 give "15.04"
                // plus the year, with day and month always two digits.
                var expiresAt = _account.SubscriptionActiveUntil;

                if (InAppPurchaseItem != null && InAppPurchaseItem.ExpirationDate > expiresAt)
                {
                    expiresAt = InAppPurchaseItem.ExpirationDate;
                }

                return expiresAt.ToString("dd.MM.yyyy");
            }
        }

        public bool HasActiveWebSubscription
        {
            get { return _account.HasActiveSubscription; }
            private set
            {
                // The setter writes straight into the account object and notifies both this flag
                // and the expiry text.
                if (_account.HasActiveSubscription != value)
                {
                    _account.HasActiveSubscription = value;
                    RaisePropertyChanged(() => HasActiveWebSubscription);
                    RaisePropertyChanged(() => SubscriptionExpiresAt);
                }
            }
        }

        public bool HasValidAppOrWebSubscription
        {
            // Reads false while loading, so during a purchase the page neither shows the
            // subscribed state nor treats the user as subscribed.
            get { return !IsLoading && AccountService.PremiumEnabled; }
        }

        public bool ShowRestoreButton
        {
            get { return !IsLoading && !HasValidAppOrWebSubscription; }
        }

        public InAppPurchase InAppPurchaseItem
        {
            get { return _inAppPurchaseItem; }
            private set
            {
                if (_inAppPurchaseItem != value)
                {
                    _inAppPurchaseItem = value;
                    RaisePropertyChanged(() => InAppPurchaseItem);
                }
            }
        }

        public bool ProductAvailable
        {
            get { return ProductInfo != null && ProductInfo.Count > 0; }
        }

        public string ProductNameAndPrice
        {
            get
            {
                if (SoltanixNonRenewableSubscriptionItem != null)
                {
                    // Title, then currency and price with no space between them, for example a
                    // title Premium with currency € and price 4.99 gives "Premium (€4.99)".
                    return String.Format("{0} ({1}{2})",
                        new object[]
						{
							SoltanixNonRenewableSubscriptionItem.Title, 
							SoltanixNonRenewableSubscriptionItem.Currency, 
							SoltanixNonRenewableSubscriptionItem.Price.ToString()
						});
                }

                // An empty string when the premium product is not among the loaded products.
                return string.Empty;
            }
        }

        public bool CanMakePayments
        {
            get { return _inAppPurchase.CanMakePayments; }
        }

        public bool DisplayPaymentsError
        {
            // The payments error appears only when the device cannot pay and the user has no valid
            // subscription.
            get { return !CanMakePayments && !HasValidAppOrWebSubscription; }
        }

        public bool ReadyToBuy
        {
            // Buying needs all four conditions: not loading, payments allowed, the product loaded
            // and no valid subscription.
            get { return !IsLoading && CanMakePayments && ProductAvailable && !HasValidAppOrWebSubscription; }
        }

        public string SomethingWentWrong
        {
            // The setter always stores the message, but the getter returns it only while payments
            // are possible and no valid subscription exists; otherwise it returns null.
            get { return CanMakePayments && !HasValidAppOrWebSubscription ? _somethingWentWrong : null; }
            set { SetProperty(ref _somethingWentWrong, value, () => SomethingWentWrong); }
        }

        public ObservableCollection<InAppProduct> ProductInfo { get; private set; }

        public InAppProduct SoltanixNonRenewableSubscriptionItem
        {
            get
            {
                if (ProductInfo != null && ProductInfo.Count > 0)
                {
                    // FirstOrDefault gives null if no loaded product has the premium identifier.
                    return ProductInfo.FirstOrDefault(x => x.Identifier == Constants.DefaultPremiumInAppProductIdentifier);
                }

                return null;
            }
        }

        public string RecordingTimeText
        {
            get
            {
                // Free and premium maximum clip durations fill the resource format's first and
                // second placeholders.
                return string.Format(CoreResources.PremiumRecordingTimeParagraph, _settings.MaxClipDurationFree, _settings.MaxClipDurationPremium);
            }
        }

        private async void Upgrade()
        {
            // The alert is shown and the method returns before IsLoading is set, so a missing
            // product never leaves the page in a loading state.
            if (SoltanixNonRenewableSubscriptionItem == null)
            {
                await _userInteraction.AlertAsync(CoreResources.PremiumProductNotAvailable, string.Empty, CoreResources.Ok);
                return;
            }

            IsLoading = true;

            try
            {
                // An InvalidOperationException from the purchase is ignored below and leaves
                // InAppPurchaseItem as it was.
                InAppPurchaseItem = await _inAppPurchase.PurchaseProduct(SoltanixNonRenewableSubscriptionItem.Identifier);
            }
            catch(UnauthorizedAccessException unauthorizedAccessException)
            {
                if (this.HandleUnauthorizedAccess(unauthorizedAccessException))
                {
                    ShowViewModel<LoginRegisterViewModel>();
                }
            }
            catch(WebException webException)
            {
                this.HandleWebException(webException);
            }
            catch(InvalidOperationException)
            {
                // Intented
            }

            // A successful purchase is first posted to the repository, then tracked with its
            // transaction id, and then the account is reloaded, so the expiry date and premium
            // state reflect the server.
            if (InAppPurchaseItem != null)
            {
                try
                {
                    await _inAppPurchaseRepository.Post(InAppPurchaseItem);
                    Analytics.TrackTransaction(SoltanixNonRenewableSubscriptionItem, InAppPurchaseItem.TransactionId);
                    await _accountService.Load();
                    _account = _accountService.Account;
                }
                catch(UnauthorizedAccessException unauthorizedAccessException)
                {
                    if (this.HandleUnauthorizedAccess(unauthorizedAccessException))
                    {
                        ShowViewModel<LoginRegisterViewModel>();
                    }
                }
                catch (WebException webException)
                {
                    this.HandleWebException(webException);
                }
            }
            else
            {
                // A null purchase result means nothing was bought, so the user gets the
                // upgrade-failed alert.
                await _userInteraction.AlertAsync(CoreResources.PremiumUpgradeFailed, string.Empty, CoreResources.Ok);
            }

            // Loading is cleared before the refresh so that the loading-dependent flags like
            // ReadyToBuy and ShowRestoreButton are recomputed with their final values.
            IsLoading = false;
            RaiseAllPropertiesChanged();
        }

        private async void Restore()
        {
            // A purchase already made in this view model only needs the page refreshed; otherwise
            // the user is asked whether to log out and sign in again.
            if (InAppPurchaseItem != null)
            {
                RaiseAllPropertiesChanged();
            }
            else
            {
                var confirmRestore = await _userInteraction.ConfirmAsync(
                    CoreResources.PremiumRestoreError,
                    CoreResources.RestoreSoltanixPremium,
                    CoreResources.GoTo + " " + CoreResources.IntroLoginCommand,
                    CoreResources.Cancel
                    );

                if (confirmRestore)
                {
                    // Confirming clears the token, unregisters push notifications and logs the
                    // event as a logout before it opens the login page.
                    _settings.Token = string.Empty;

                    var pushNotificationService = Mvx.Resolve<IPushNotificationService>();
                    pushNotificationService.UnRegisterPushNotifications();

                    Analytics.TrackEvent("settings", "logout", "restore logout");
                    ShowViewModel<LoginRegisterViewModel>();
                }
            }
        }

        private void Extend()
        {
            // Extending a subscription runs the same purchase flow as a first upgrade.
            Upgrade();
        }

        public ICommand UpgradeCommand
        {
            // Each read of a command property builds a new MvxCommand around the matching private
            // method.
            get { return new MvxCommand(Upgrade); }
        }

        public ICommand RestoreCommand
        {
            get { return new MvxCommand(Restore); }
        }

        public ICommand ExtendCommand
        {
            get { return new MvxCommand(Extend); }
        }
    }
}
