/*
 * Wraps one Composition model for binding in list and detail screens, exposing its fields,
 * formatted captions, an index of hashtags in the description, and commands for liking,
 * commenting, sharing, playing and navigation. Private setters write straight through to the model
 * and raise change notifications for every caption and flag that depends on the changed value, so
 * bound views stay in step. The constructor shows at most five liking users and whatever comments
 * the model already holds. The load commands replace both lists with full lists from the
 * repositories, setting a loading flag around each fetch, while liking and commenting post to the
 * repositories and send the user to login when an UnauthorizedAccessException is handled that way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

using Chance.MvvmCross.Plugins.UserInteraction;

using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Plugins.Share;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Services;
using Common.Core.Utils;
using Common.Core.ViewModels;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Events;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;

namespace Soltanix.Mobile.Core.ViewModels.Items
{
    /// <summary>
    /// The base class receives the detail view model type, which its NavigateTo uses to open this
    /// composition's detail screen.
    /// </summary>
    public class CompositionViewModel : PersistentModelViewModel<Composition>
    {
        private readonly ILikeRepository _likeRepository;
        private readonly IUserRepository _userRepository;
        private readonly ICommentRepository _commentRepository;
        private readonly IAnalytics _analytics;
        private readonly IMvxMessenger _messenger;
        private readonly IUserInteraction _userInteraction;

        /// <summary>
        /// Lazily built cache of (index, length, text) for each hashtag in Description; null means
        /// it has not been computed yet.
        /// </summary>
        private IList<Tuple<int, int, string>> _descriptionHashtags;

        private bool _likesLoading;

        private bool _commentsLoading;

        private string _commentText;

        public CompositionViewModel(ILikeRepository likeRepository, ICommentRepository commentRepository, IUserRepository userRepository, ICompositionRepository compositionRepository, Composition item,
                                    BasePageViewModel basePageViewModel)
            : base(item, basePageViewModel, compositionRepository, typeof (CompositionDetailViewModel))
        {
            _likeRepository = likeRepository;
            _commentRepository = commentRepository;
            _userRepository = userRepository;
            // These three services come from the Mvx container at construction time, not from
            // constructor parameters, so the container must already have them registered.
            _messenger = Mvx.Resolve<IMvxMessenger>();
            _analytics = Mvx.Resolve<IAnalytics>();
            _userInteraction = Mvx.Resolve<IUserInteraction>();

            User = new UserViewModel(item.User, _userRepository);

            // A null Likes list on the model yields an empty collection rather than an exception.
            Likes = new ObservableCollection<UserViewModel>((Item.Likes ?? new List<User>()).Select(l => new UserViewModel(l, _userRepository)));

            // We show only the first five like users
            if (Likes.Count() > 5)
            {
                // Removes from the end so lower indices stay valid, e.g. 8 likes removes indices
                // 7, 6 and 5 and leaves the first five.
                for (int i = Likes.Count() - 1; i > 4; i--)
                {
                    Likes.RemoveAt(i);
                }
            }

            // Comments are not trimmed; all comments the model carries are shown until
            // LoadAllComments replaces them.
            Comments = new ObservableCollection<CommentViewModel>((item.Comments ?? new List<Comment>()).Select(c => new CommentViewModel(c)));

            // One notification for all properties lets views that bound before construction
            // finished pick up every derived value.
            RaiseAllPropertiesChanged();
        }

        public string Title
        {
            get { return Item.Title; }
            private set
            {
                if (Item.Title == value) return;
                Item.Title = value;
                RaisePropertyChanged(() => Title);
            }
        }

        public string Description
        {
            get { return Item.Description; }
            private set
            {
                if (value != Item.Description)
                {
                    Item.Description = value;
                    // Nulling the cache makes the next DescriptionHashtags read rescan the new
                    // text.
                    _descriptionHashtags = null; // Flush cache
                    RaisePropertyChanged(() => Description);
                    RaisePropertyChanged(() => DescriptionHashtags);
                }
            }
        }

        /// <summary>
        /// Each tuple is (start index, length, matched text including '#') within Description, for
        /// highlighting or linking tags in the text.
        /// </summary>
        public IList<Tuple<int, int, string>> DescriptionHashtags
        {
            get
            {
                if (_descriptionHashtags == null)
                {
                    _descriptionHashtags = new List<Tuple<int, int, string>>();
                    if (!string.IsNullOrWhiteSpace(Description))
                    {
                        // A '#' counts only when it is not preceded by a word character, e.g. in
                        // "Sunset #beach#sun at#noon" only "#beach" (index 7, length 6) matches,
                        // since "#sun" follows 'h' and "#noon" follows 't'.
                        var regex = new System.Text.RegularExpressions.Regex(@"(?<!\w)#\w+");
                        foreach (System.Text.RegularExpressions.Match m in regex.Matches(Description))
                        {
                            if (m.Success)
                            {
                                _descriptionHashtags.Add(new Tuple<int, int, string>(m.Index, m.Length, m.Value));
                            }
                        }
                    }
                }
                return _descriptionHashtags;
            }
            // Setting null forces a rescan on the next read; any other list is returned as is and
            // not checked against Description.
            set
            {
                if (value != _descriptionHashtags)
                {
                    _descriptionHashtags = value;
                    RaisePropertyChanged(() => DescriptionHashtags);
                }
            }
        }

        /// <summary>
        /// Raises the captions and flags derived from the count, so the "+N" caption and the
        /// more-likes button follow every change.
        /// </summary>
        public int LikeCount
        {
            get { return Item.LikeCount; }
            private set
            {
                if (Item.LikeCount == value) return;
                Item.LikeCount = value;
                RaisePropertyChanged(() => LikeCount);
                RaisePropertyChanged(() => LikeCountCaption);
                RaisePropertyChanged(() => LoadAllLikesCaption);
                RaisePropertyChanged(() => HasLikes);
            }
        }

        public bool HasLikes
        {
            get { return LikeCount != 0; }
        }

        public string LikeCountCaption
        {
            // Exactly 1 picks the singular resource; 0 and every other count use the plural one.
            get
            {
                return
                    string.Format(LikeCount == 1 ? CoreResources.ClipLikeCountOne : CoreResources.ClipLikeCountMany,
                        LikeCount);
            }
        }

        public bool LikedByMe
        {
            get { return Item.LikedByMe; }
            private set
            {
                if (Item.LikedByMe == value) return;
                Item.LikedByMe = value;
                RaisePropertyChanged(() => LikedByMe);
            }
        }

        public bool IsConverted
        {
            get { return Item.IsConverted; }
        }

        public ObservableCollection<UserViewModel> Likes { get; private set; }

        /// <summary>
        /// Changing the count also changes AllCommentsLoaded, which compares it with the shown
        /// comment list, but that flag is only raised from CommentsLoading.
        /// </summary>
        public int CommentCount
        {
            get { return Item.CommentCount; }
            private set
            {
                if (Item.CommentCount == value) return;
                Item.CommentCount = value;
                RaisePropertyChanged(() => CommentCount);
                RaisePropertyChanged(() => CommentCountCaption);
                RaisePropertyChanged(() => HasComments);
            }
        }

        public bool HasComments
        {
            get { return !CommentCount.Equals(0); }
        }

        public string DurationRounded
        {
            // Rounding to zero digits uses Math.Round's default midpoint rule, rounding to even,
            // so 2.5 gives "2" and 3.5 gives "4".
            get { return Math.Round(Item.Duration, 0).ToString(); }
        }

        public string PictureCount
        {
            get { return Item.PictureCount.ToString(); }
        }

        public string WizardInfo
        {
            get { return string.Format(CoreResources.WizardInfo, DurationRounded, PictureCount); }
        }

        public string CommentCountCaption
        {
            get
            {
                return
                    string.Format(CommentCount == 1
                                      ? CoreResources.ClipCommentCountOne
                                      : CoreResources.ClipCommentCountMany, CommentCount);
            }
        }

        public ObservableCollection<CommentViewModel> Comments { get; private set; }

        public string TimeAgo
        {
            get { return Item.CreationDate.TimeAgoUtc(typeof (CoreResources)); }
        }

        public string ThumbUrl
        {
            get
            {
                // The Rel comparison is case-sensitive, and the first matching link wins.
                string url = (from l in Item.Links
                              where l.Rel.Equals("Thumbnail")
                              select l.Href).FirstOrDefault();

                if (string.IsNullOrWhiteSpace(url))
                {
                    // Without a thumbnail link, a URL is built from the repository base address
                    // and the composition id, and already carries a query string.
                    url = string.Format("{0}/thumbs/{1}?mediaType=Composition", AbstractRepository.BaseUrl, Item.Id);
                }


                if (!string.IsNullOrWhiteSpace(url))
                {
                    // Argument {2} picks the separator, '&' if the URL already has a query and '?'
                    // otherwise, so the fallback URL gets "&extension=..." and the API client id
                    // and secret are appended as parameters.
                    url += string.Format("{2}extension=.mp4&width=480&height=370&clientId={0}&clientSecret={1}",
                                         _userRepository.Settings.ApiClientId,
                                         _userRepository.Settings.ApiClientSecret,
                                         url.Contains("?") ? "&" : "?");
                }

                return url;
            }
        }

        public string VideoUrl
        {
            get { return Item.GetStreamUrl(); }
        }

        public String PermaLink
        {
            get
            {
                return Item.GetHref("player");
            }
        }

        public UserViewModel User { get; private set; }

        public bool LikesLoading
        {
            get { return _likesLoading; }
            set
            {
                // The extra notification is needed because ShowMoreLikesButton is computed from
                // this flag and is not raised by SetProperty.
                SetProperty(ref _likesLoading, value);
                RaisePropertyChanged(() => ShowMoreLikesButton);
            }
        }

        // Used for showing/hiding network indicator
        public bool CommentsLoading
        {
            get { return _commentsLoading; }
            set
            {
                SetProperty(ref _commentsLoading, value);
                RaisePropertyChanged(() => AllCommentsLoaded);
            }
        }

        public bool ShowMoreLikesButton
        {
            // Shown only when more than five people liked the composition and not all of them are
            // listed, e.g. LikeCount 8 with 5 listed; after LoadAllLikes lists all 8 it hides.
            get { return !LikesLoading && LikeCount > 5 && LikeCount != Likes.Count; }
        }

        public bool AllCommentsLoaded
        {
            get
            {
                // Reports true during a fetch as well, so a "load all" control bound to the
                // negation disappears as soon as loading starts, e.g. 12 comments with 3 shown
                // gives false until the fetch begins.
                var loaded = CommentCount == Comments.Count;
                return loaded || CommentsLoading;
            }
        }

        public string LoadAllLikesCaption
        {
            // Counts the likes beyond the first five, e.g. LikeCount 8 gives "+3"; it is only
            // meaningful while ShowMoreLikesButton is true.
            get { return string.Format("+{0}", LikeCount - 5); }
        }

        public string CommentText
        {
            get { return _commentText; }
            set { SetProperty(ref _commentText, value); }
        }

        public string Privacy
        {
            get { return Item.Privacy.GetLocalizedText(typeof (CoreResources)); }
        }

        public bool IsMyComposition
        {
            get { return Item.IsMyComposition; }
        }

        private async void LikeUnlike()
        {
            try
            {
                // A first tap likes the clip, a second tap takes the like back.
                if (!LikedByMe)
                {
                    Like like = await _likeRepository.Post(Item);
                    // The count and the model list are updated locally, then LoadAllLikes
                    // refetches the shown list; LoadAllLikes returns at its first await, so
                    // LikedByMe changes before that list arrives.
                    LikeCount++;
                    (Item.Likes ?? (Item.Likes = new List<User>())).Add(like.User);
                    LoadAllLikes();
                    LikedByMe = true;
                    _messenger.Publish(new LikeMessage(this, "like", this));
                    _analytics.TrackEvent(AnalyticValues.EventCategoryCompositionLiked, AnalyticValues.EventActionDo, CoreResources.LikeClip, Item.Id);
                }
                else
                {
                    Like like = await _likeRepository.Delete(Item);
                    LikeCount--;
                    if (Item.Likes != null)
                        Item.Likes.Remove(Item.Likes.FirstOrDefault(u => u.Id == like.User.Id));
                    LoadAllLikes();
                    LikedByMe = false;
                    _messenger.Publish(new LikeMessage(this, "unlike", this));
                }
            }
            catch (UnauthorizedAccessException e)
            {
                // Every failed reply of the like and comment repositories, an expired session among them.
                if (this.HandleUnauthorizedAccess(e))
                {
                    ShowViewModel<LoginRegisterViewModel>();
                }
            }
        }

        /// <summary>
        /// Replaces the shown likes with the users the repository returns.
        /// </summary>
        private async void LoadAllLikes()
        {
            LikesLoading = true;
            // The whole list is replaced, so after this Likes can hold more than five users and
            // ShowMoreLikesButton turns false when the count matches.
            List<User> users = await _likeRepository.Get(Item.Id);
            Likes.Clear();
            foreach (User user in users)
            {
                Likes.Add(new UserViewModel(user, _userRepository));
            }
            // Cleared after the list is filled, so ShowMoreLikesButton is raised with the full list.
            LikesLoading = false;
        }

        private async void LoadAllComments()
        {
            CommentsLoading = true;
            CommentResult commentResult = await _commentRepository.Get(Item.Id);
            // The server's count replaces the local one before the list is rebuilt, so
            // CommentCount and Comments agree once loading ends.
            CommentCount = commentResult.CommentCount;
            // The ones already shown are replaced by the full list.
            Comments.Clear();
            foreach (var comment in commentResult.Comments)
            {
                Comments.Add(new CommentViewModel(comment));
            }
            // Cleared after the list is filled, so AllCommentsLoaded is raised with the full list.
            CommentsLoading = false;
        }

        private async void SendComment()
        {
            try
            {
                // The reply carries the new total and a list of comments; a null reply leaves the
                // count, list and typed text unchanged.
                CommentResult result = await _commentRepository.Post(Item.Id, CommentText);
                if (result != null)
                {
                    CommentCount = result.CommentCount;
                    foreach (Comment comment in result.Comments)
                    {
                        // Only top-level comments (no ParentId) are appended; for each one
                        // appended, the event is tracked and the input is cleared, so a reply
                        // holding no top-level comment keeps the typed text.
                        if (comment.ParentId == null)
                        {
                            Comments.Add(new CommentViewModel(comment));
                            _analytics.TrackEvent(AnalyticValues.EventCategoryCompositionCommented, AnalyticValues.EventActionDo, CoreResources.SendClipComment, Item.Id);
                            CommentText = null;
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException e)
            {
                if (this.HandleUnauthorizedAccess(e))
                {
                    ShowViewModel<LoginRegisterViewModel>();
                }
            }
        }

        private void Share()
        {
            IMvxShareTask shareTask = Mvx.Resolve<IMvxShareTask>();
            // Shares the "player" link of the model, which may be null if that link is absent.
            shareTask.ShareLink(CoreResources.ClipShareTitle, CoreResources.ClipShareText, PermaLink);
        }

        private void ShareVideo()
        {
            var downloadAndShareService = Mvx.Resolve<IShareVideoService>();
            downloadAndShareService.DownloadAndShareVideo(Title, CoreResources.ClipShareText, VideoUrl);
        }

        private void Play()
        {
            // Playback is requested by message, so whichever subscriber handles PlayVideoMessage
            // decides how the stream URL is played.
            _messenger.Publish(new PlayVideoMessage(this, VideoUrl, Title));
        }

        private void WizardChoseAsTemplate()
        {
            // The wizard receives only the composition id and loads what it needs itself.
            ShowViewModel<WizardImageChooserViewModel>(new {id = Item.Id});
        }

        #region Overrides of PersistentModelViewModel

        protected override void NavigateTo(object parameters = null)
        {
            // Unconverted compositions ignore navigation entirely, with no message to the user.
            if (IsConverted) base.NavigateTo(parameters);
        }

        protected override void NavigateBack()
        {
            // Back always goes to the main screen, whatever screen came before.
            ShowViewModel<MainViewModel>();
        }

        protected override async void Delete()
        {
            // Deletion runs only after the user confirms; answering no or dismissing leaves the
            // item untouched.
            if (await _userInteraction.ConfirmAsync(CoreResources.DeleteClipMessage, string.Empty, CoreResources.Yes, CoreResources.No))
            {
                base.Delete();
            }
        }

        #endregion

        private void GoToTagSearch(string tag)
        {
            // The tag is passed unchanged as the search term, so a value taken from
            // DescriptionHashtags keeps its leading '#'.
            ShowViewModel<SearchViewModel>(new {searchTerm = tag});
        }

        public ICommand LikeUnlikeCommand
        {
            // Each read of a command property builds a new MvxCommand; none of them set a
            // CanExecute condition.
            get { return new MvxCommand(LikeUnlike); }
        }

        public ICommand CommentCommand
        {
            // Opens the detail view scrolled to the comments; this goes through NavigateTo and so
            // also requires a converted clip.
            get { return new MvxCommand(() => NavigateTo(new {id = Item.Id, scrollToComments = true})); }
        }

        public ICommand ShareCommand
        {
            get { return new MvxCommand(Share); }
        }

        public ICommand ShareVideoCommand
        {
            get { return new MvxCommand(ShareVideo); }
        }

        public ICommand LoadAllLikesCommand
        {
            get { return new MvxCommand(LoadAllLikes); }
        }

        public ICommand LoadAllCommentsCommand
        {
            get { return new MvxCommand(LoadAllComments); }
        }

        public ICommand SendCommentCommand
        {
            get { return new MvxCommand(SendComment); }
        }

        public ICommand PlayCommand
        {
            get { return new MvxCommand(Play); }
        }

        public ICommand WizardChoseAsTemplateCommand
        {
            get { return new MvxCommand(WizardChoseAsTemplate); }
        }

        public ICommand ShowSettingCommand
        {
            // The settings screen is not opened here; a subscriber to CompositionSettingMessage
            // receives this view model and acts on it.
            get { return new MvxCommand(() => { _messenger.Publish(new CompositionSettingMessage(this)); }); }
        }

        public ICommand EditCommand
        {
            get
            {
                return
                    new MvxCommand(()
                                       => { _userInteraction.AlertAsync(CoreResources.EditClipMessage, string.Empty, CoreResources.Ok); });
            }
        }

        public ICommand GoToTagSearchCommand
        {
            // The command parameter from the view is taken as the tag text.
            get { return new MvxCommand<string>(t => { GoToTagSearch(t); }); }
        }
    }
}
