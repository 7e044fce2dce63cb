/*
 * Declares the asynchronous data-access contracts that the core code uses, one interface for each
 * area: account, authentication, sharing, users, notifications, comments, likes, search,
 * compositions, media, uploads, purchases, contact and static content. Several of them extend
 * IAbstractRepository, so their implementations also expose an ISettings instance.
 * IBaseModelRepository<T> defines a generic set of get, create, post and delete calls for models
 * with an integer Id, and ICompositionRepository adds composition queries on top of it. Every
 * method returns a Task, so callers await the result. What a false, null or thrown result means is
 * left to the implementations.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Services;

using Common.Core.Services.OAuth;

namespace Soltanix.Mobile.Core.Data
{
	public interface IAccountRepository
	{
		Task<AuthenticationModel> Register(string email, string password, string name);
		Task<Account> Get();
		Task<bool> Update(string email, string oldPassword, string newPassword);
	}

	public interface IAuthenticationRepository
	{
		/// <summary>
		/// Both authentication calls resolve to a string, while Connect returns an OAuthMembership
		/// for the same kind of OAuthLoginModel, and Disconnect needs only the provider.
		/// </summary>
		Task<string> Authenticate(string email, string password);
		Task<string> AuthenticateExternal(OAuthLoginModel model);
		Task<OAuthMembership> Connect(OAuthLoginModel model);
		Task<bool> Disconnect(OAuthProvider provider);
		Task<object> Logout();

		Task<bool> PasswordLost(string email);
	}

    public interface IShareRepository
    {
        Task Post(ShareModel shareModel);
    }

    public interface IUserRepository
        : IAbstractRepository
    {
		Task<object> UpdateProfile(string firstname, string lastname, string language);
        Task<Profile> GetProfile(int id);
        Task<bool> PostRelation(int id);
        Task<bool> DeleteRelation(int id);
    }

    public interface INotificationSettingsRepository
    {
        /// <summary>
        /// A settable list sits beside the async Get calls, but the interface does not link the
        /// two, so whether a Get call fills this list is up to the implementation.
        /// </summary>
        IList<NotificationSetting> NotificationSettings { get; set; }
        Task<IList<NotificationSetting>> Get();
        Task<NotificationSetting> Post(NotificationSetting model);
        Task<NotificationSetting> Get(MailType type);
    }

    public interface INotificationRepository
    {
        Task<int> GetNotificationCount();
        /// <summary>
        /// The default count of 99 matches IBackgroundNotificationService.GetNotifications, whose
        /// implementation passes its own count straight through to this call.
        /// </summary>
        Task<NotificationResult> GetNotifications(int count = 99);
        Task<bool> MarkNotificationRead(int id);
        /// <summary>
        /// Takes the notification objects themselves rather than their ids, unlike
        /// MarkNotificationRead.
        /// </summary>
        Task<bool> MarkAllNotificationsRead(List<Notification> notifications);
    }

    public interface ICommentRepository
    {
        Task<CommentResult> Get(int id);
        Task<CommentResult> Post(int compositionId, string text);
    }

    public interface ILikeRepository
    {
        Task<List<User>> Get(int id);
        Task<Like> Delete(Composition composition);
        Task<Like> Post(Composition composition);
    }

    public interface ISearchRepository
    {
        Task<SearchResult> Get(string term);
    }

    public interface IFacebookFriendsRepository
        : IAbstractRepository
    {
        Task<List<User>> Get();
    }

    /// <summary>
    /// T must implement IBaseModel, which means an integer Id plus IValidatable, and must have a
    /// parameterless constructor, so implementations may build instances with new T().
    /// </summary>
    public interface IBaseModelRepository<T>
        : IAbstractRepository
        where T : IBaseModel, new()
    {
        Task<IList<T>> Get();
        Task<T> Get(int id);
        Task<T> Create();
        Task<T> Post(T model);
        /// <summary>
        /// The batch Post returns a List, while Get returns an IList.
        /// </summary>
        Task<List<T>> Post(List<T> models);
        Task Delete(T model);
    }

    public interface ICompositionRepository
        : IBaseModelRepository<Composition>
    {
        /// <summary>
        /// page defaults to 1; filterType selects one of the FeedFilterType feeds.
        /// </summary>
        Task<IList<Composition>> Get(FeedFilterType filterType, string query, int since, int page = 1);
        Task<Composition> PostTrackComposition(UpdateTrackCompositionApiModel composition);
        Task<IList<Composition>> GetUserCompositions(int userId);
        Task<IList<Composition>> GetTemplates();
        Task<Composition> GetUserComposition(int userId, int id);
        Task<TrackCompositionModel> GetTrackComposition (int id);
        /// <summary>
        /// Overload that adds offset and count to the plain GetUserCompositions(userId).
        /// </summary>
        Task<IList<Composition>> GetUserCompositions(int userId, int offset, int count);
    }

    public interface IMediathekRepository
    {
        /// <summary>
        /// With the defaults, only HD items are requested, free and paid items are both allowed,
        /// and the duration bounds are 1 and 240.
        /// </summary>
        Task<ICollection<ContentItem>> GetContent(
            MediaPool mediaPool,
            MediaType mediaType,
            string searchString = null,
            bool hdOnly = true,
            bool freeOnly = false,
            int minDuration = 1,
            int maxDuration = 240);
        Task<Stream> GetContentItemStream(ContentItem contentItem);
        Task<ICollection<ContentItem>> GetPhoneMusic(int clipDuration, bool isPremiumAccount = false);
    }

    public interface IUploadRepository
    {
        /// <summary>
        /// A CancellationToken is required; toastMessage defaults to true, and the filter defaults
        /// to VideoFilterType.None, the zero value.
        /// </summary>
        Task<ContentItem> UploadVideo(byte[] video, string title, string originalFileName, CancellationToken cancellationToken, bool toastMessage = true, VideoFilterType filterType = VideoFilterType.None);
        Task<ContentItem> Upload(MediaType mediaType, byte[] item, string title, string originalFileName, CancellationToken cancellationToken, bool toastMessage = true);
        /// <summary>
        /// Same call as the byte[] overload, but the content is read from a Stream.
        /// </summary>
        Task<ContentItem> Upload(MediaType mediaType, Stream item, string title, string originalFileName, CancellationToken cancellationToken, bool toastMessage = true);
    }

    public interface IAbuseRepository
    {
        Task Post(AbuseApiModel abuseApiModel);
    }

    public interface IInAppPurchaseRepository
    {
        Task<InAppPurchase> Get(string id);
        Task<bool> Post(InAppPurchase purchase);
    }

    public interface IContactRepository
    {
        Task<bool> Post(Contact contactData);
    }

    public interface IStaticContentRepository
    {
        Task<string> GetTerms();
        Task<string> GetPrivacyStatement();
        Task<bool> MailTermsOfService();
        Task<bool> MailPrivacyStatement();
    }

	/// <summary>
	/// Gives IUserRepository, IFacebookFriendsRepository and every IBaseModelRepository a read-only
	/// Settings member.
	/// </summary>
	public interface IAbstractRepository
	{
		ISettings Settings { get; }
	}
}
