/*
 * Shows the Android dialogs for the rate-my-app flow that the base service drives: a yes/later/no
 * rating prompt and a feedback dialog with a free-text field. Each method builds an AlertDialog on
 * the current top activity and returns the Task of a TaskCompletionSource that the button and
 * cancel handlers complete. Answering yes to the rating opens the store page for this package when
 * some app can handle a market link; otherwise a toast is shown. The application context passed in
 * is kept for package lookups, toasts and layout inflation.
 */
using Android.App;
using Android.Content;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.Services.RateMyApp;
using Soltanix.Mobile.Droid.Services;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Widget;
using Android.Net;
using Android.Views;
using Soltanix.Mobile.Droid;
using Cirrious.CrossCore.Droid.Platform;
using Cirrious.CrossCore;
using Soltanix.Mobile.Core.Resources;

namespace Soltanix.Mobile.Touch.Services
{
    public class RateMyAppService : AbstractRateMyAppService
    {
        /// <summary>
        /// Application context given at construction, used for the package name and manager, toasts
        /// and layout inflation, while the dialogs attach to the top activity.
        /// </summary>
        private readonly Context _applicationContext;
        /// <summary>
        /// Overwritten by each prompt and read later inside button handlers, so a handler uses
        /// whichever activity the latest prompt resolved.
        /// </summary>
        private Activity _currentActivity;
       

        public RateMyAppService(ISettings settings, Context context, bool previewMode = false) : base(settings, previewMode)
        {
            this._applicationContext = context;
        }

        /// <summary>
        /// The returned task finishes only when the user taps a button or cancels the dialog;
        /// TrySetResult keeps the first answer and ignores any later one.
        /// </summary>
        protected override Task<ThreeChoices> AskForRating()
        {
            TaskCompletionSource<ThreeChoices> tcs = new TaskCompletionSource<ThreeChoices>();

            // The top activity is resolved for each prompt, so the dialog shows on the activity
            // that is now on top.
            _currentActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

            // Setup the alert builder
            global::Android.App.AlertDialog.Builder builder = new global::Android.App.AlertDialog.Builder(_currentActivity);
            builder.SetTitle(this.RateQuestionTitle);
            builder.SetMessage(this.RateQuestionText);

            builder.SetPositiveButton(this.RateQuestionYes, (sender, e) =>
            {
                var intent = new Intent(Intent.ActionView);

                intent.SetData(Uri.Parse(string.Format("market://details?id={0}", _applicationContext.PackageName)));

                var manager = _applicationContext.PackageManager;

                // A non-empty result means at least one installed app can handle the market link;
                // with none, the toast is shown instead of starting an activity.
                var marketActivities = manager.QueryIntentActivities(intent, 0);

                if (marketActivities != null && marketActivities.Count > 0)
                {
                    // Show Market App
                    _currentActivity.StartActivity(intent);
                }
                else
                {
                    // Show toast with error text
                    var toast = Toast.MakeText(_applicationContext, "No Market App installed!", ToastLength.Short);
                    toast.Show();
                }

                // Yes is reported even when no market app was found.
                tcs.TrySetResult(ThreeChoices.Yes);
            });

            builder.SetNeutralButton(this.RateQuestionLater, (sender, e) =>
            {
                tcs.TrySetResult(ThreeChoices.Later);
            });

            builder.SetNegativeButton(this.RateQuestionNo, (sender, e) =>
            {
                tcs.TrySetResult(ThreeChoices.No);
            });

            // show the alert
            AlertDialog alert = builder.Create();
            // Back or a tap outside the dialog answers later.
            alert.CancelEvent += (sender, e) => tcs.TrySetResult(ThreeChoices.Later);
            alert.Show();

            return tcs.Task;
        }

        protected override Task<KeyValuePair<ThreeChoices, string>> AskForReview()
        {

            TaskCompletionSource<KeyValuePair<ThreeChoices, string>> tcs = new TaskCompletionSource<KeyValuePair<ThreeChoices, string>>();

            _currentActivity = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;

            // Setup the Custom Alert Layout
            LayoutInflater layoutInflater = LayoutInflater.From(_applicationContext);

            // Inflated without a parent view because the builder's SetView attaches it to the
            // dialog.
            View view = layoutInflater.Inflate(Resource.Layout.RateMyAppDialog, null);

            var RmaReviewQuestionView = view.FindViewById<TextView>(Resource.Id.RmaReviewQuestion);
            RmaReviewQuestionView.Text = this.FeedbackQuestionText;

            var RmaReviewMessageView = view.FindViewById<EditText>(Resource.Id.RmaReviewMessage);
            RmaReviewMessageView.Hint = CoreResources.Message;

            // Setup the alert builder
            global::Android.App.AlertDialog.Builder builder = new global::Android.App.AlertDialog.Builder(_currentActivity);

            builder.SetView(view);

            builder.SetPositiveButton(this.FeedbackQuestionSend, (sender, e) =>
            {

                // An empty text field yields the placeholder NO MESSAGE, so Yes always comes with
                // a non-empty string.
                var msg = "NO MESSAGE";

                if (!string.IsNullOrEmpty(RmaReviewMessageView.Text))
                    msg = RmaReviewMessageView.Text;

                // The result is set before the thank-you toast, while the other answers pair Later
                // or No with an empty string.
                tcs.TrySetResult(new KeyValuePair<ThreeChoices, string>(ThreeChoices.Yes, msg));

                // Show toast with message
                var toast = Toast.MakeText(_applicationContext, "Thank you for your Feedback!", ToastLength.Long);
                toast.Show();
            });

            builder.SetNeutralButton(this.FeedbackQuestionLater, (sender, e) =>
            {
                tcs.TrySetResult(new KeyValuePair<ThreeChoices, string>(ThreeChoices.Later, string.Empty));
            });

            builder.SetNegativeButton(this.FeedbackQuestionNo, (sender, e) =>
            {
                tcs.TrySetResult(new KeyValuePair<ThreeChoices, string>(ThreeChoices.No, string.Empty));
            });

            // show the alert
            AlertDialog alert = builder.Create();
            // Back or a tap outside the dialog answers later here too, with no message.
            alert.CancelEvent += (sender, e) => tcs.TrySetResult(new KeyValuePair<ThreeChoices, string>(ThreeChoices.Later, string.Empty));
            alert.Show();

            return tcs.Task;

        }

    }
}
