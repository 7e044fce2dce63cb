/*
 * Shows the terms of use as HTML and lets the user have them mailed. Init awaits the load of the
 * terms from the static content repository into HtmlContent, whose setter notifies bound views,
 * and then tracks a page view, but only when the settings report a phone. The mail command asks
 * the repository to send the terms and alerts the user if that returns false.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Services;
using Common.Core.ViewModels;
using Chance.MvvmCross.Plugins.UserInteraction;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels.Settings;

namespace Soltanix.Mobile.Core
{
    public class TermsOfUseViewModel : BasePageViewModel, ISettingsViewModel
    {
        private readonly IAccountService _accountService;
        private readonly IStaticContentRepository _staticContentRepository;
        private readonly ISettings _settings;
        private string _htmlContent;

        public TermsOfUseViewModel(IAnalytics analytics, IAccountService accountService, IStaticContentRepository staticContentRepository, ISettings settings)
            : base(analytics)
        {
            _accountService = accountService;
            _staticContentRepository = staticContentRepository;
            _settings = settings;
        }

        public async Task Init()
        {
            await LoadData();
            // Placed after the awaited load, so the page view is tracked only when the content
            // arrived without an exception.
            if(_settings.IsPhone) Analytics.TrackPageView(this);
        }
        
        public string HtmlContent
        {
            get { return _htmlContent; }
            private set { SetProperty(ref _htmlContent, value, () => HtmlContent, null); }
        }

        public async Task LoadData()
        {
            HtmlContent = await _staticContentRepository.GetTerms();
        }

        public string Caption
        {
            get { return CoreResources.TermsOfUse; }
        }

        public ICommand SendMailCommand
        {
            // Each read builds a fresh command that runs SendMail.
            get { return new MvxCommand(SendMail); }
        }

        /// <summary>
        /// As async void, this runs without the command waiting on it, and the alert for a failed
        /// send is shown from inside it.
        /// </summary>
        private async void SendMail()
        {
            bool mailSent = await _staticContentRepository.MailTermsOfService();

            if (mailSent == false)
            {
                // Taken from the Mvx container only on the failure path, unlike the injected
                // services above.
                IUserInteraction userInteraction = Mvx.Resolve<IUserInteraction>();
                await userInteraction.AlertAsync("Sorry. This mail program is not configured for use on your device.");
            }
        }
    }
}
