/*
 * Declares rating prompt setup: a start counter with a retry value, the app id, and title, text
 * and button captions for the like, rate and feedback dialogs. It also declares calls to register,
 * unregister and check for a rating.
 */
using System.Threading.Tasks;

namespace Soltanix.Mobile.Core.Services.RateMyApp
{
    public interface IRateMyAppService
    {
        /// <summary>
        /// StartCount and StartCountRetry mirror the trust action counters on the push notification
        /// service; both are settable ints.
        /// </summary>
        int StartCount { get; set; }
        int StartCountRetry { get; set; }
        string LikeQuestionTitle { get; set; }
        string LikeQuestionText { get; set; }
        string LikeQuestionYes { get; set; }
        string LikeQuestionNo { get; set; }
        string RateQuestionTitle { get; set; }
        string RateQuestionText { get; set; }
        string RateQuestionYes { get; set; }
        string RateQuestionNo { get; set; }
        string RateQuestionLater { get; set; }
        string FeedbackQuestionTitle { get; set; }
        string FeedbackQuestionText { get; set; }
        string FeedbackQuestionSend { get; set; }
        string FeedbackQuestionNo { get; set; }
        string FeedbackQuestionLater { get; set; }
        string AppId { get; set; }
        Task CheckForRating ();
        void RegisterRateMyApp ();
        void UnregisterRateMyApp ();
    }
}
