/*
 * Drives the in-app rating prompt. CheckForRating uses the stored start count and rating state to
 * decide whether to prompt; if so, after five seconds it publishes a RateMyAppMessage carrying
 * ShowRateMyAppMessage. Only a handler added by RegisterRateMyApp runs that callback. The dialog
 * first asks whether the user likes the app: yes leads to the platform's rating question, no to a
 * feedback question whose text is posted as a contact message. The final answer is stored as the
 * rating state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Net.Http;
using Cirrious.MvvmCross.Plugins.Messenger;
using Soltanix.Mobile.Core.Enumerations;
using Cirrious.CrossCore;
using Newtonsoft.Json;
using Soltanix.Mobile.Core.Resources;

namespace Soltanix.Mobile.Core.Services.RateMyApp
{
	public abstract class AbstractRateMyAppService : IRateMyAppService
	{
		private readonly ISettings _settings;
        private IMvxMessenger _messenger;
        private bool _previewMode;
		private MvxSubscriptionToken _tokenRateMyApp;

		#region IRateMyAppService implementation

		/// <summary>
		/// Yes is 0 and the others follow in order; ShowRateMyAppMessage maps them to the Done,
		/// Denied and Open rating states.
		/// </summary>
		protected enum ThreeChoices
		{
			Yes = 0, 
			No, 
			Later
		}

		protected abstract Task<ThreeChoices> AskForRating();

		protected abstract Task<KeyValuePair<ThreeChoices, string>> AskForReview();

		/// <summary>
		/// Sets the defaults: the first prompt comes on start 5, later ones on multiples of 8, with
		/// localized dialog texts. Callers can override all of them through the public setters.
		/// </summary>
		protected AbstractRateMyAppService(ISettings settings, bool previewMode = false)
		{
			_settings = settings;

			StartCount = 5;
			StartCountRetry = 8;
			LikeQuestionTitle = CoreResources.LikeQuestionTitle;
			LikeQuestionText = CoreResources.LikeQuestionText;
			LikeQuestionYes = CoreResources.Yes;
			LikeQuestionNo = CoreResources.No;
			RateQuestionTitle = CoreResources.Yeah;
			RateQuestionText = CoreResources.RateQuestionText;
			RateQuestionYes = LikeQuestionYes;
			RateQuestionNo = LikeQuestionNo;
			RateQuestionLater = CoreResources.MaybeLater;
			FeedbackQuestionTitle = CoreResources.FeedbackQuestionTitle;
			FeedbackQuestionText = CoreResources.FeedbackQuestionText;
			FeedbackQuestionSend = CoreResources.Send;
			FeedbackQuestionNo = LikeQuestionNo;
			FeedbackQuestionLater = RateQuestionLater;
			_previewMode = previewMode;
		}

		public int StartCount { get; set; }

		public int StartCountRetry { get; set; }

		public string LikeQuestionTitle { get; set; }

		public string LikeQuestionText { get; set; }

		public string LikeQuestionYes { get; set; }

		public string LikeQuestionNo { get; set; }

		public string RateQuestionTitle { get; set; }

		public string RateQuestionText { get; set; }

		public string RateQuestionYes { get; set; }

		public string RateQuestionNo { get; set; }

		public string RateQuestionLater { get; set; }

		public string FeedbackQuestionTitle { get; set; }

		public string FeedbackQuestionText { get; set; }

		public string FeedbackQuestionSend { get; set; }

		public string FeedbackQuestionNo { get; set; }

		public string FeedbackQuestionLater { get; set; }

	    public string AppId { get; set; }

        #endregion
        /// <summary>
        /// Resolved on first use and cached afterwards.
        /// </summary>
        private IMvxMessenger Messenger
        {
            get
            {
                if (_messenger == null)
                {
                    _messenger = Mvx.Resolve<IMvxMessenger>();
                }

                return _messenger;
            }
        }

	    protected Task SendMail(string text)
	    {
	        var task = Task.Factory.StartNew(() =>
	        {
	            // The sender's name and email are read from the current account when the task
	            // runs, not when SendMail is called.
	            var account = Mvx.Resolve<IAccountService>().Account;
	            var contactData = new Models.Contact
	            {
					Name = account.FirstName + " " + account.LastName, 
					Email = account.Email, 
					Reason = "0", 
					Message = text
	            };
	            Mvx.Resolve<Soltanix.Mobile.Core.Data.IContactRepository>().Post(contactData);
	        });

	        return task;
	    }

	    /// <summary>
	    /// Because &amp;&amp; binds tighter than ||, a prompt happens in preview mode, on exactly
	    /// the StartCount-th start, or when the state is Open and the count is a multiple of
	    /// StartCountRetry. With the defaults, start 5 always prompts, starts 8 and 16 prompt only
	    /// while the state is Open, and start 10 never prompts.
	    /// </summary>
	    public async Task CheckForRating ()
		{
			// AppStart has already counted this start.
			var currentCount = _settings.StartCount;

			// ReSharper disable once RedundantLogicalConditionalExpressionOperand
			if (_previewMode || currentCount == StartCount ||
		    	_settings.RatingState != SoltanixRatingState.Requested &&
		    	currentCount % StartCountRetry == 0 &&
		    	_settings.RatingState == SoltanixRatingState.Open)
			{
				// Set before the delay, so a repeated call during the wait no longer matches the
				// Open-only retry branch.
				_settings.RatingState = SoltanixRatingState.Requested;
				await Task.Delay (5000);
				Messenger.Publish (new RateMyAppMessage (this, ShowRateMyAppMessage));
			}
		}

		/// <summary>
		/// Calling this again while already subscribed keeps the existing token and adds no second
		/// handler.
		/// </summary>
		public virtual void RegisterRateMyApp()
        {
            if (_tokenRateMyApp != null)
                return;
			
            // The token keeps the subscription alive and lets UnregisterRateMyApp remove it.
            _tokenRateMyApp = Messenger.Subscribe<RateMyAppMessage>(action: message =>
            {
                message.ShowRateDialog();
            });
        }

        public virtual void UnregisterRateMyApp()
        {
            if (_tokenRateMyApp == null)
                return;

            Messenger.Unsubscribe<RateMyAppMessage>(_tokenRateMyApp);
            // Clearing the token lets a later RegisterRateMyApp subscribe again.
            _tokenRateMyApp = null;
        }


		private async Task ShowRateMyAppMessage()
		{
			var result = ThreeChoices.Later;

			var account = Mvx.Resolve<IAccountService>().Account;

			var userInteraction = Mvx.Resolve<Chance.MvvmCross.Plugins.UserInteraction.IUserInteraction>();

            // The title joins LikeQuestionTitle and the first name with a space, so title T and
            // name N give "T N".
            var reviewPositive = await userInteraction.ConfirmAsync(LikeQuestionText, string.Format("{0} {1}", LikeQuestionTitle, account.FirstName), LikeQuestionYes, LikeQuestionNo);

            if (reviewPositive)
            {
                result = await AskForRating();
            }
            else
            {
                // The feedback text is posted only when the user chose Yes (send); No and Later
                // just record the choice.
                var resultText = await AskForReview();
				
                result = resultText.Key;
                if (result == ThreeChoices.Yes)
                {
                    await SendMail(resultText.Value);
                }
            }

			// Later stores Open, which the retry branch in CheckForRating matches; Denied and Done
			// stop retries, leaving only an exact StartCount match.
			if (result == ThreeChoices.Yes)
			{
				_settings.RatingState = SoltanixRatingState.Done;
			}
			else if (result == ThreeChoices.No)
			{
				_settings.RatingState = SoltanixRatingState.Denied;
			}
			else if (result == ThreeChoices.Later)
			{
				_settings.RatingState = SoltanixRatingState.Open;
			}
		}
	}

	
}
