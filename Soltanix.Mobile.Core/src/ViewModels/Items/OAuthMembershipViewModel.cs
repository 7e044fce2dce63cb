/*
 * Wraps one OAuth membership for binding so that a switch can connect or disconnect its provider.
 * Setting IsConnected or running ToggleConnectCommand calls ToggleConnect. ToggleConnect picks
 * Disconnect or Connect from whether the item holds an access token, then raises change notices.
 * Each path first calls the provider login and then the authentication repository, and keeps the
 * shared account's membership list in step. Unauthorized and web errors from the repository go to
 * shared handlers, and an unauthorized one may open the login screen.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Localization;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Data;
using Common.Core.Services.OAuth;
using Common.Core.ViewModels;
using Common.Core.Services;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Models;

namespace Soltanix.Mobile.Core.ViewModels.Items
{
    public class OAuthMembershipViewModel : BaseModelViewModel<OAuthMembership>
    {
        #region DI

        /// <summary>
        /// Its OAuthMemberships list is edited in place by Connect and Disconnect, so it always
        /// mirrors this item's connected state.
        /// </summary>
        private readonly Account _account;
        private readonly IOAuthLogin _oAuthLogin;
        private readonly IAuthenticationRepository _authenticationRepository;

        #endregion

        public OAuthMembershipViewModel(OAuthMembership item, Account account, IOAuthLogin oAuthLogin, IAuthenticationRepository authenticationRepository) : base(item)
        {
            _account = account;
            _oAuthLogin = oAuthLogin;
            _authenticationRepository = authenticationRepository;
        }

        #region Custom Properties

        public string ProviderUserId
        {
            get { return Item.ProviderUserId; }
        }

        public string Provider
        {
            get { return Item.Provider.ToString(); }
        }

        public string DisplayName
        {
            get { return Item.ProviderUserId; }
        }

        /// <summary>
        /// only for binding
        /// </summary>
        public bool IsConnected
        {
            // Connected means a non-blank access token; ProviderUserId is not checked.
            get { return !string.IsNullOrWhiteSpace(Item.AccessToken); }
            set
            {
                // The bound value is ignored: the state flips based on the current token.
                ToggleConnect();
            }
        }

        #endregion

        #region Methods

        private void RemoveFromAccount()
        {
            // Matching is by provider only, and just the first matching entry is removed.
            var membership = _account.OAuthMemberships.FirstOrDefault(m => m.Provider == Item.Provider);
            if (membership != null)
            {
                _account.OAuthMemberships.Remove(membership);
            }
        }

        /// <summary>
        /// Because this is async void, callers such as the setter and the command cannot await it;
        /// IsLoading marks the busy span instead.
        /// </summary>
        private async void ToggleConnect()
        {
            IsLoading = true;
            if (IsConnected)
            {
                await Disconnect();
            }
            else
            {
                await Connect();
            }
            // These notices are raised after the await so that views read the updated item.
            // DisplayName is included because both paths change ProviderUserId.
            RaisePropertyChanged(() => IsConnected);
            RaisePropertyChanged(() => DisplayName);
            IsLoading = false;
        }

        public async Task Disconnect()
        {
            var result = false;
            try
            {
                result = await _oAuthLogin.Disconnect(Item.Provider, Item.AccessToken);
            }
            catch (NotImplementedException exception)
            {
                // A provider without a disconnect implementation counts as success, so the local
                // link is still removed.
                result = true;
            }

            // If the provider reports failure, nothing local changes and the repository is not
            // called.
            if (result)
            { 
                // Local state is cleared before the server call, so the item shows as disconnected
                // even when that call fails with a handled error.
                Item.AccessToken = null;
                Item.ProviderUserId = null;

                RemoveFromAccount();

                try
                {
                    await _authenticationRepository.Disconnect(Item.Provider);
                }
                catch (UnauthorizedAccessException exception)
                {
                    // The login screen opens only when the handler returns true.
                    if (this.HandleUnauthorizedAccess(exception))
                        ShowViewModel<LoginRegisterViewModel>();
                }
                catch (System.Net.WebException webException)
                {
                    this.HandleWebException(webException);
                }
            }
        }

        public async Task Connect(Action<bool> completed = null)
        {
            OAuthLoginModel model = null;
            try
            {
                model = await _oAuthLogin.Login(Item.Provider);
            }
            catch (NotImplementedException e)
            {
                // A provider whose login is not implemented stays unconnected.
                return;
            }
            // A null model or an empty token skips the repository, but completed still runs with
            // the unchanged state.
            if (model != null && !string.IsNullOrEmpty(model.Token))
            {
                try
                {
                    var membership = await _authenticationRepository.Connect(model);
                    if (membership != null)
                    {
                        // Replacing Item makes IsConnected, Provider and DisplayName read the
                        // returned membership.
                        Item = membership;
                        // The account holds the new link, as Disconnect drops it from there.
                        RemoveFromAccount();
                        _account.OAuthMemberships.Add(membership);
                    }
                }
                catch (UnauthorizedAccessException exception)
                {
                    if (this.HandleUnauthorizedAccess(exception))
                        ShowViewModel<LoginRegisterViewModel>();
                }
                catch (System.Net.WebException webException)
                {
                    this.HandleWebException(webException);
                }
            }
            // The early return for an unimplemented login skips this callback, so completed is not
            // always invoked.
            if (completed != null)
            {
                completed(IsConnected);
            }
        }

        #endregion

        #region Commands

        public ICommand ToggleConnectCommand
        {
            // A new command is built on each get, and it always runs ToggleConnect.
            get { return new MvxCommand(ToggleConnect); }
        }

        #endregion
    }
}
