/*
 * Backs the intro screen. The constructor fills three slides with header, text and image strings
 * from the resource class. Two commands open the login/register page preset to either login or
 * register. The chosen state is sent as the anonymous-object member activeState, whose name must
 * match the parameter of LoginRegisterViewModel.Init.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Services;
using Common.Core.ViewModels;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.ViewModels.Items;

namespace Soltanix.Mobile.Core.ViewModels
{
    public class IntroViewModel : BasePageViewModel
    {
        public IntroViewModel(IAnalytics analytics)
            : base(analytics)
        {
            SliderItems = new List<SliderItemViewModel>
            {
                new SliderItemViewModel
                {
                    Header = CoreResources.IntroSlider1Header,
                    Text = CoreResources.IntroSlider1Text,
                    Image = CoreResources.IntroSlider1Image
                },
                new SliderItemViewModel
                {
                    Header = CoreResources.IntroSlider2Header,
                    Text = CoreResources.IntroSlider2Text,
                    Image = CoreResources.IntroSlider2Image
                },
                new SliderItemViewModel
                {
                    Header = CoreResources.IntroSlider3Header,
                    Text = CoreResources.IntroSlider3Text,
                    Image = CoreResources.IntroSlider3Image
                }
            };
        }

        public List<SliderItemViewModel> SliderItems { get; private set; }


        /// <summary>
        /// Each read builds a new command, and both commands go through Navigate, differing only in
        /// the state they pass.
        /// </summary>
        public ICommand LoginCommand { get { return new MvxCommand(() => { Navigate(LoginRegisterState.Login); }); } }

        public ICommand RegisterCommand { get { return new MvxCommand(() => { Navigate(LoginRegisterState.Register); }); } }

        private void Navigate(LoginRegisterState state)
        {
            ShowViewModel<LoginRegisterViewModel>(new {activeState = state});
        }

        /// <summary>
        /// MvvmCross calls this after construction; it records a page view for this screen.
        /// </summary>
        public void Init()
        {
            Analytics.TrackPageView(this);
        }
    }
}
