/*
 * Portrait login and registration activity. Its link button opens the terms page in a browser, and
 * the back key closes the activity.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Widget;
using Soltanix.Mobile.Core.ViewModels;

namespace Soltanix.Mobile.Droid.Views
{	
	[Activity(
			Label = "soltanix", 
			ScreenOrientation = ScreenOrientation.Portrait
		)]
	public class LoginRegisterView : SoltanixBaseView<LoginRegisterViewModel>
	{
		private Button _eulaLink;
		
		public LoginRegisterView ()
		{
		}
		
		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			// The button is looked up after base.OnCreate, which must already have set the layout
			// by way of OnViewModelSet.
			_eulaLink = FindViewById<Button> (Resource.Id.link_eula);
			
			_eulaLink.Click += (sender, e) => { 
				var intent = new Intent (Android.Content.Intent.ActionView); 
				intent.SetData (Android.Net.Uri.Parse ("http://www.clipapp.example/terms")); 
				StartActivityForResult (intent, 0);
			};
		}
		
		protected override void OnViewModelSet()
		{
			base.OnViewModelSet();
			SetContentView(Resource.Layout.LoginRegisterView);
		}		
		
		public override void OnBackPressed ()
		{
			this.Finish ();
		}
	}
}
