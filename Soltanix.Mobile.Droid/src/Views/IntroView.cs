/*
 * Intro activity that keeps a slider of pages and a row of radio-style items in step. Tapping an
 * item moves the pager to that page, and turning to a page checks the matching item.
 */
using Android.App;
using Android.Content.PM;
using Soltanix.Mobile.Core.ViewModels;
using Android.Support.V4.View;
using Cirrious.MvvmCross.Droid.Views;
using Cirrious.MvvmCross.Binding.Droid.Views;
using Cirrious.MvvmCross.Binding.BindingContext;

namespace Soltanix.Mobile.Droid.Views
{	
	[Activity(
			Label = "soltanix", 
			ScreenOrientation = ScreenOrientation.Portrait, 
			NoHistory = true
		)]
	public class IntroView : SoltanixBaseView<IntroViewModel>
	{
		/// <summary>
		/// Page backgrounds, indexed by position; IntroAdapter needs one entry for each slider
		/// item.
		/// </summary>
		int[] imgIDs  = new int[] {
			Resource.Drawable.intro01, 
			Resource.Drawable.intro02, 
			Resource.Drawable.intro03
		};

		public IntroView ()
		{
		}
		
		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
			SetContentView(Resource.Layout.IntroView);

			ViewPager vPager = FindViewById<ViewPager>(Resource.Id.slider);
			vPager.Adapter = new IntroAdapter(this, ViewModel.SliderItems, imgIDs);

			MvxRadioGroup radioGrp = FindViewById<MvxRadioGroup>(Resource.Id.introSlider_radioGrp);
			for(int i=0; i<radioGrp.ChildCount; i++){
				MvxListItemView rBtn = (MvxListItemView)radioGrp.GetChildAt(i);
				// A copy made for each pass, since the for loop's own variable is shared and would
				// leave every handler with its final value.
				int position = i;
				rBtn.Click += (sender, e) => {
					vPager.CurrentItem = position;
				};
			}

			radioGrp.Enabled = false;

			MvxListItemView rBtn0 = (MvxListItemView)radioGrp.GetChildAt(0);
			rBtn0.Checked = true;
			vPager.PageSelected += delegate(object sender, ViewPager.PageSelectedEventArgs e) {
				// Needs a child in the group for every page position that the pager can select.
				MvxListItemView rBtn = (MvxListItemView)radioGrp.GetChildAt(e.Position);
				rBtn.Checked = true;
			};
		}
	}
}
