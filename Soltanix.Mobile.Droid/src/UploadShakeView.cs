/*
 * Activity where the user picks a contact, and that contact's first email is appended to the view
 * model's comma-separated Emails string; the back button cancels the upload. The contact picker
 * starts with request code 0, and its result is read in OnActivityResult.
 */
using System.Text;
using Android.App;
using Android.Content;
using Android.Database;
using Android.OS;
using Android.Provider;
using Android.Widget;
using Cirrious.MvvmCross.Binding.BindingContext;
using Soltanix.Mobile.Core;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.ViewModels;
using Soltanix.Mobile.Droid.Views;

namespace Soltanix.Mobile.Droid
{
	[Activity(Label="soltanix", ScreenOrientation=Android.Content.PM.ScreenOrientation.Portrait)]
	public class UploadShakeView : SoltanixBaseView<UploadShakeViewModel>
	{
		public UploadShakeView()
		{
		}

		protected override void OnViewModelSet ()
		{
			base.OnViewModelSet ();

			SetContentView (Resource.Layout.uploadshakeview);

			var chooseEmailButton = FindViewById<Button> (Resource.Id.ChooseEmailButton);
			chooseEmailButton.Click += (sender, e) => 
			{
				Intent intent = new Intent (Intent.ActionPick, ContactsContract.Contacts.ContentUri);
				StartActivityForResult (intent, 0); 
			};
		}

		protected override void OnActivityResult (int requestCode, Android.App.Result resultCode, Intent data)
		{
			base.OnActivityResult (requestCode, resultCode, data);

			// A cancelled pick or missing result data leaves Emails unchanged.
			if (resultCode != Result.Ok || data == null)
				return;

			var contactUri = data.Data;

			using(var cursor = ManagedQuery(contactUri, null, null, null, null)) 
			{
				if (cursor.MoveToFirst()) {
					// The picked contact's ID selects its email rows in the query below.
					var contactId = cursor.GetString(cursor.GetColumnIndexOrThrow(ContactsContract.PhoneLookup.InterfaceConsts.Id));

					var emailCursor = ContentResolver.Query (
											ContactsContract.CommonDataKinds.Email.ContentUri,
											null,
											ContactsContract.CommonDataKinds.Email.InterfaceConsts.ContactId + " = ?",
											new[] { contactId },
											null);

					// Only the first email row is used; a contact with no email row shows a toast
					// instead.
					if (emailCursor.MoveToNext ()) {
						var email = emailCursor.GetString(emailCursor.GetColumnIndex (ContactsContract.CommonDataKinds.Email.InterfaceConsts.Data));

						if(email != null)
							ViewModel.Emails = new StringBuilder(ViewModel.Emails).AppendFormat(string.IsNullOrWhiteSpace(ViewModel.Emails) ? "{0}" : ", {0}", email).ToString();
						else
							Toast.MakeText(this, CoreResources.UploadContactNoEmail, ToastLength.Short).Show();
					}
					else
					{
						Toast.MakeText(this, CoreResources.UploadContactNoEmail, ToastLength.Short).Show();
					}
					emailCursor.Close ();

				}
			}



		}

		public override void OnBackPressed ()
		{
			// The back button runs the cancel command, and the base back handling is not called.
			ViewModel.CancelUploadCommand.Execute (null);
		}
	}
}
