/*
 * Loads the current account, then builds one OAuthMembershipViewModel per eligible OAuth provider.
 * Facebook is always eligible; Twitter only on tablets. Each item receives the account's existing
 * membership for that provider, or a new membership holding only the provider. Account loading
 * errors are handled and the list is still built, then with a null or earlier account.
 */
using System;
using Cirrious.MvvmCross.ViewModels;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Services;
using Common.Core.Services;
using Common.Core.Services.OAuth;
using Common.Core.ViewModels;
using System.Linq;
using Soltanix.Mobile.Core.ViewModels.Items;
using System.Collections.ObjectModel;
using System.Net;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Soltanix.Mobile.Core.Models;
using Cirrious.CrossCore.Platform;
using Resources = Soltanix.Mobile.Core.Resources.CoreResources;

namespace Soltanix.Mobile.Core.ViewModels.Settings
{
    public class SocialMediaViewModel : BasePageViewModel, ISettingsViewModel
    {
        private IAccountService _accountService;
        private Account _account;
        private ISettings _settings;

        public SocialMediaViewModel(IAnalytics analytics, 
                                    IAccountService accountService, 
                                    ISettings settings) : base(analytics)
        {
            _accountService = accountService;
            _settings = settings;
        }

        public string Caption { get { return Resources.CoreResources.SettingsSocialMedia; } }

        public async Task Init()
        {
            await LoadData();

            if (_settings.IsPhone)
            {
                Analytics.TrackPageView(this);
            }
        }

        public Collection<OAuthMembershipViewModel> OAuthMembershipViewModelList { get; private set; }

        public async Task LoadData()
        {
            try
            {
                await _accountService.Load();

                // If Load throws, this is skipped and _account keeps its earlier value, null on a
                // first call.
                _account = _accountService.Account;
            }
            catch (UnauthorizedAccessException ex)
            {
                if (this.HandleUnauthorizedAccess(ex))
                {
                    ShowViewModel<LoginRegisterViewModel>();
                }
            }
            catch (WebException ex)
            {
                this.HandleWebException(ex);
            }

            // The list is rebuilt from scratch on every call, so repeated loads do not add
            // duplicate entries.
            OAuthMembershipViewModelList = new Collection<OAuthMembershipViewModel>();

            // Both services come from the MvvmCross container at call time rather than through the
            // constructor.
            var oAuthLogin = Mvx.Resolve<IOAuthLogin>();
            var authenticationRepository = Mvx.Resolve<IAuthenticationRepository>();
            
            // Every declared provider is listed, and the loop below filters them.
            var oAuthProviders = (OAuthProvider[])Enum.GetValues(typeof (OAuthProvider));

            for (var i = 0; i < oAuthProviders.Length; i++)
            {
                var authenticationProvider = oAuthProviders[i];

                // For example, on a phone only Facebook gets an entry, and on a tablet both
                // Facebook and Twitter do. Any other provider is skipped.
                if (authenticationProvider == OAuthProvider.Facebook || (authenticationProvider == OAuthProvider.Twitter && _settings.IsTablet))
                {
                    OAuthMembership membership;

                    try
                    {
                        // A null account yields a fresh membership directly. A null
                        // OAuthMemberships makes FirstOrDefault throw ArgumentNullException, which
                        // is caught below.
                        membership = (_account == null ? null : _account.OAuthMemberships.FirstOrDefault(p => p.Provider == authenticationProvider)) ?? new OAuthMembership { Provider = authenticationProvider};
                    }
                    catch (ArgumentNullException)
                    {
                        var trace = Mvx.Resolve<IMvxTrace>();

                        // The null list is logged as a warning and treated like an account with no
                        // memberships.
                        trace.Trace(MvxTraceLevel.Warning, GetType().Name, "Account.OAuthMemberships was null");

                        membership = new OAuthMembership { Provider = authenticationProvider};
                    }

                    // The account passed here may be null when loading failed.
                    var membershipViewModel = new OAuthMembershipViewModel(membership, _account, oAuthLogin, authenticationRepository);

                    OAuthMembershipViewModelList.Add(membershipViewModel);
                }
            }

            // The list property raises no notification itself, so this lets bindings pick up the
            // new collection.
            RaiseAllPropertiesChanged();
        }
    }
}
