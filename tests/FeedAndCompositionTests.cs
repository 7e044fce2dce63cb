/*
 * Tests the feed and composition view models against the server fixture. The constructor calls
 * TestApp.Start with the fixture's URL and registers recording or inert replacements for
 * analytics, dialogs, sharing, file storage and rating. Helpers sign users up or in by storing a
 * token in the shared settings, post clips through the repositories, and open main or detail view
 * models the way navigation requests would. Until polls a condition because the commands start
 * asynchronous work and return before it finishes. The last test repeats part of the flow through
 * the device console.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Chance.MvvmCross.Plugins.UserInteraction;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.File;
using Cirrious.MvvmCross.Plugins.Messenger;
using Cirrious.MvvmCross.Plugins.Share;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Services;
using Soltanix.Mobile.Core;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Events;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.Services.RateMyApp;
using Soltanix.Mobile.Core.ViewModels;
using Soltanix.Mobile.Core.ViewModels.Items;
using Xunit;

namespace Soltanix.Tests
{
    /// <summary>The feed and a composition (watch, detail, like, comment, share, report, delete) through the view models.</summary>
    [Collection("Mvx")]
    public class FeedAndCompositionTests
    {
        /// <summary>
        /// Keeps only the link passed to ShareLink, so a test can check what the share command
        /// handed over. ShareShort does nothing.
        /// </summary>
        private class Shares : IMvxShareTask
        {
            public string Link;
            public void ShareShort(string message) { }
            public void ShareLink(string title, string message, string link) { Link = link; }
        }

        private readonly ServerFixture _server;
        /// <summary>
        /// Built with Answer set to true. Its Shown list is read after the abuse report to find the
        /// confirmation text.
        /// </summary>
        private readonly TestApp.Dialogs _dialogs = new TestApp.Dialogs { Answer = true };
        private readonly Shares _shares = new Shares();

        /// <summary>
        /// xUnit builds a new instance for each test, so the container is restarted with the
        /// fixture URL every time. The singletons are registered after Start, so these instances
        /// are the ones later resolves return.
        /// </summary>
        public FeedAndCompositionTests(ServerFixture server)
        {
            _server = server;
            TestApp.Start(server.Url);
            TestApp.Settings.StartCount = 1;
            TestApp.Settings.IsPhone = true;
            Mvx.RegisterSingleton<IAnalytics>(new NoAnalytics());
            Mvx.RegisterSingleton<IUserInteraction>(_dialogs);
            Mvx.RegisterSingleton<IMvxShareTask>(_shares);
            Mvx.RegisterSingleton<IMvxFileStore>(new MvxFileStore(System.IO.Path.GetTempPath()));
            Mvx.RegisterSingleton<IRateMyAppService>(new TestApp.NoRating());
        }

        /// <summary>A new user, signed in; returns the name of the mail address and password.</summary>
        private static async Task<string> SignUp()
        {
            // A hyphen-free GUID gives a new account on each call. The mail address and password
            // are derived from it in the same pattern SignIn uses.
            var name = Guid.NewGuid().ToString("N");
            // The AccessToken from the registration becomes the current token, so later repository
            // calls act as this new user.
            TestApp.Settings.Token = (await Mvx.Resolve<IAccountRepository>().Register(name + "@example.com", name + "-secret", "New User")).AccessToken;
            return name;
        }

        private static async Task SignIn(string name)
        {
            // Expects the password to be the name plus "-secret", the same pattern SignUp creates.
            TestApp.Settings.Token = await Mvx.Resolve<IAuthenticationRepository>().Authenticate(name + "@example.com", name + "-secret");
        }

        private static Task<Composition> Post(string title)
        {
            // Every helper post is public and flagged to appear in the gallery, so it can show up
            // in the feed lists.
            return Mvx.Resolve<ICompositionRepository>().Post(new Composition { Title = title, Privacy = PrivacyType.Public, AppearInGallery = true });
        }

        private static async Task Until(Func<bool> done)
        {
            // Checks up to 100 times with 50 ms pauses, about five seconds in all, then asserts
            // once more so a timeout fails with the condition still false.
            for (var i = 0; i < 100 && !done(); i++)
                await Task.Delay(50);
            Assert.True(done());
        }

        /// <summary>The active filter's list has come from the server and is what the screen shows.</summary>
        private static bool Shown(FeedViewModel feed)
        {
            // DataLoaded alone is not enough. The displayed list must also equal the filter's list
            // item by item, which excludes the moment after a filter switch before the screen list
            // is replaced.
            return feed.ActiveFilteredCompositionList.DataLoaded && feed.CurrentCompositionList.SequenceEqual(feed.ActiveFilteredCompositionList.Compositions);
        }

        private static async Task<MainViewModel> OpenMain()
        {
            var main = Mvx.IocConstruct<MainViewModel>();
            // Init is awaited because the tests read the feed that it loads.
            await main.Init();
            return main;
        }

        /// <summary>A card of the detail page as it is opened from the request a card (or notification, push) made.</summary>
        private static async Task<CompositionDetailViewModel> OpenDetail(MvxViewModelRequest request)
        {
            // Builds a fresh instance, initializes it with the request's parameter bundle as
            // navigation would, and waits until loading has ended with a composition present.
            Assert.Equal(typeof(CompositionDetailViewModel), request.ViewModelType);
            var detail = Mvx.IocConstruct<CompositionDetailViewModel>();
            ((IMvxViewModel)detail).Init(request.ParameterValues);
            await Until(() => !detail.IsLoading && detail.Composition != null);
            return detail;
        }

        private static async Task<CompositionViewModel> Card(int id)
        {
            await SignIn("anna");
            // The anonymous object puts the id into the bundle under the name id.
            var detail = await OpenDetail(new MvxViewModelRequest(typeof(CompositionDetailViewModel), MvxBundle.FromObject(new { id }), null, MvxRequestedBy.UserAction));
            return detail.Composition;
        }

        private static async Task<CompositionViewModel> FeedCard(int id)
        {
            await SignIn("anna");
            var feed = (await OpenMain()).Feed;
            // Switching to the most recent filter puts a newly posted clip on the first page.
            // First throws if the id is not there.
            feed.ActiveFeedFilterType = FeedFilterType.Mostrecent;
            await Until(() => Shown(feed));
            return feed.CurrentCompositionList.First(c => c.Item.Id == id);
        }

        /// <summary>
        /// Reports two Title failures, so a test can see which of them the view model keeps.
        /// </summary>
        private class TwiceInvalid : Composition
        {
            public override FluentValidation.Results.ValidationResult ValidationResult
            {
                get { return new FluentValidation.Results.ValidationResult(new[] { new FluentValidation.Results.ValidationFailure("Title", "Too short"), new FluentValidation.Results.ValidationFailure("Title", "Taken") }); }
            }
        }

        [Fact]
        public void ErrorsShowTheFirstOfTwoOnOneProperty()
        {
            // ItemErrors keeps the first failure per property, so "Too short" wins over "Taken".
            // The null arguments are passed because nothing is loaded here.
            Assert.Equal("Too short", new PersistentModelViewModel<TwiceInvalid>(new TwiceInvalid(), null, null).ItemErrors["Title"]);
        }

        [Fact]
        public async Task MainWithAnExpiredSessionShowsLogin()
        {
            Mvx.RegisterSingleton<IPushNotificationService>(new TestApp.RecordingPush());
            // The server rejects this token. Opening main then empties it and navigates to login.
            // A recording push service is registered first.
            TestApp.Settings.Token = "expired-token";
            await OpenMain();
            Assert.Equal("", TestApp.Settings.Token);
            Assert.Equal(typeof(LoginRegisterViewModel), TestApp.Dispatcher.Shown.Last().ViewModelType);

            // A list built afterwards with the same repository, and with the token now empty,
            // still ends its load with IsLoading false.
            var list = new FilteredCompositionListViewModel(FeedFilterType.Mostrecent, Mvx.Resolve<ICompositionRepository>(), null);
            await list.LoadData();
            Assert.False(list.IsLoading);
        }

        [Fact]
        public async Task FeedLoadsFallsBackSwitchesFiltersRefreshesAndPages()
        {
            await SignUp();
            var own = new List<Composition>();
            // Eleven clips by a fresh user exceed one page of ten, so the eleventh appears only
            // through paging or as the newest.
            for (var i = 0; i < 11; i++)
                own.Add(await Post("Paging clip " + i));

            // This feed's main view model was never initialized, and LoadMoreData leaves its list
            // empty.
            var early = Mvx.IocConstruct<MainViewModel>().Feed;
            await early.LoadMoreData();
            Assert.Empty(early.CurrentCompositionList);

            var feed = (await OpenMain()).Feed;
            // A freshly registered user has the NoCompositionsFromFriends flag set, yet a full
            // page of ten is still shown.
            Assert.True(feed.ActiveFilteredCompositionList.NoCompositionsFromFriends);
            Assert.Equal(10, feed.CurrentCompositionList.Count);

            foreach (var filter in new[] { FeedFilterType.TopRated, FeedFilterType.Popular, FeedFilterType.Mostrecent })
            {
                feed.ActiveFeedFilterType = filter;
                await Until(() => Shown(feed));
                Assert.Equal(10, feed.CurrentCompositionList.Count);
            }
            // The loop ends on the most recent filter, so the last clip posted, numbered 10, comes
            // first.
            Assert.Equal("Paging clip 10", feed.CurrentCompositionList[0].Title);

            var newest = await Post("Fresh clip");
            // Reload fetches again, so the clip posted after the list loaded must rise to the top.
            feed.ReloadActiveListCommand.Execute(null);
            await Until(() => feed.CurrentCompositionList.Count > 0 && feed.CurrentCompositionList[0].Title == "Fresh clip");

            await feed.LoadMoreData();
            Assert.False(feed.IsLoadingMoreItems);
            Assert.True(feed.CurrentCompositionList.Count > 10);
            // Paging grows the list past ten without showing any composition id twice.
            Assert.Equal(feed.CurrentCompositionList.Count, feed.CurrentCompositionList.Select(c => c.Item.Id).Distinct().Count());

            feed.ActiveFeedFilterType = FeedFilterType.Popular;
            // Switching away and back keeps the paged most recent list, so more than ten items
            // show again without another page load.
            feed.ActiveFeedFilterType = FeedFilterType.Mostrecent;
            await Until(() => feed.CurrentCompositionList.Count > 10);

            // Deletes everything this test posted, including the fresh clip.
            foreach (var c in own.Concat(new[] { newest }))
                await Mvx.Resolve<ICompositionRepository>().Delete(c);
        }

        [Fact]
        public async Task PlayPublishesTheClipsStreamUrl()
        {
            var card = await Card(1);
            PlayVideoMessage played = null;
            // The subscription token is kept in a local because the MvvmCross messenger holds
            // subscribers weakly by default.
            var token = Mvx.Resolve<IMvxMessenger>().Subscribe<PlayVideoMessage>(m => played = m);
            card.PlayCommand.Execute(null);
            Assert.Equal(card.Title, played.VideoTitle);
            // The stream URL is the repository base URL's File endpoint for id 1, followed by
            // further query parameters.
            Assert.StartsWith(AbstractRepository.BaseUrl + "/File/?id=1&", played.VideoUrl);
        }

        [Fact]
        public async Task CommentButtonOpensTheDetailPageScrolledToTheComments()
        {
            var card = await Card(1);
            // The command navigates through the dispatcher, and the last recorded request is then
            // opened as a detail page.
            card.CommentCommand.Execute(null);
            var detail = await OpenDetail(TestApp.Dispatcher.Shown.Last());
            Assert.Equal(1, detail.Composition.Item.Id);
            Assert.True(detail.ScrollToComments);
            Assert.Equal("Ben Stone", detail.User.Name);
        }

        [Fact]
        public async Task LikeAndUnlikeChangeCountLikersAndLikedByMeOnServerAndScreen()
        {
            // One user posts the clip, five new users each like it, and Card signs in as another
            // user, so the like below is the sixth.
            await SignIn("ben");
            var clip = await Post("Like me");
            for (var i = 0; i < 5; i++)
            {
                await SignUp();
                await Mvx.Resolve<ILikeRepository>().Post(clip);
            }
            var card = await Card(clip.Id);
            // With Likes cleared, the card must load the likers itself after liking.
            card.Item.Likes = null;
            bool? more = null;
            // Records the last value raised for ShowMoreLikesButton. The wait below needs it false
            // once all six likers are loaded.
            card.PropertyChanged += (s, e) => { if (e.PropertyName == "ShowMoreLikesButton") more = card.ShowMoreLikesButton; };
            LikeMessage liked = null;
            var token = Mvx.Resolve<IMvxMessenger>().Subscribe<LikeMessage>(m => liked = m);

            card.LikeUnlikeCommand.Execute(null);
            await Until(() => card.LikedByMe && card.Likes.Count == 6 && !card.LikesLoading && more == false);
            Assert.Equal(6, card.LikeCount);
            // The new liker sits at index 5, after the five earlier ones.
            Assert.Equal("Anna Berg", card.Likes[5].Name);
            Assert.Same(card, liked.Composition);
            var server = await Mvx.Resolve<ICompositionRepository>().Get(clip.Id);
            Assert.True(server.LikedByMe);
            Assert.Equal(6, server.LikeCount);

            card.LikeUnlikeCommand.Execute(null);
            await Until(() => !card.LikedByMe && card.Likes.Count == 5 && !card.LikesLoading);
            Assert.Equal(5, card.LikeCount);
            Assert.Equal("unlike", liked.Action);
            server = await Mvx.Resolve<ICompositionRepository>().Get(clip.Id);
            Assert.False(server.LikedByMe);
            Assert.Equal(5, server.LikeCount);

            Mvx.RegisterSingleton<IPushNotificationService>(new TestApp.RecordingPush());
            // With an expired token the like fails, the card stays not liked, and the dispatcher
            // shows login.
            TestApp.Settings.Token = "expired-token";
            card.LikeUnlikeCommand.Execute(null);
            await Until(() => TestApp.Dispatcher.Shown.Any(r => r.ViewModelType == typeof(LoginRegisterViewModel)));
            Assert.False(card.LikedByMe);
        }

        [Fact]
        public async Task CommentIsPostedAndAllCommentsLoadOnce()
        {
            await SignIn("ben");
            var clip = await Post("Comment me");
            // Six earlier comments are posted, while the feed card holds only five of them, so not
            // all comments are loaded.
            for (var i = 0; i < 6; i++)
                await Mvx.Resolve<ICommentRepository>().Post(clip.Id, "Earlier " + i);
            var card = await FeedCard(clip.Id);
            Assert.Equal(5, card.Comments.Count);

            card.CommentText = "Lovely";
            card.SendCommentCommand.Execute(null);
            // CommentText goes back to null once the send has finished, so it marks completion.
            await Until(() => card.CommentText == null);
            // The count goes from 6 to 7, and the new comment is appended to the card's partial
            // list.
            Assert.Equal(7, card.CommentCount);
            Assert.Equal("Lovely", card.Comments.Last().Text);
            Assert.Equal(7, (await Mvx.Resolve<ICommentRepository>().Get(clip.Id)).CommentCount);

            Assert.False(card.AllCommentsLoaded);
            card.LoadAllCommentsCommand.Execute(null);
            await Until(() => card.AllCommentsLoaded && !card.CommentsLoading);
            // Loading all gives all seven in posting order, with "Lovely" appearing once.
            Assert.Equal(new[] { "Earlier 0", "Earlier 1", "Earlier 2", "Earlier 3", "Earlier 4", "Earlier 5", "Lovely" }, card.Comments.Select(c => c.Text));
        }

        [Fact]
        public async Task ShareHandsThePlayerLinkToTheShareTask()
        {
            var card = await Card(1);
            card.ShareCommand.Execute(null);
            // The link uses the fixture's loopback host and ends with player/ and the clip id.
            Assert.Matches("^http://127.0.0.1:[0-9]+/.*player/1$", _shares.Link);
        }

        [Fact]
        public async Task ReportAbuseIsPostedAndConfirmed()
        {
            await SignIn("anna");
            var detail = await OpenDetail(new MvxViewModelRequest(typeof(CompositionDetailViewModel), MvxBundle.FromObject(new { id = 1 }), null, MvxRequestedBy.UserAction));
            detail.ReportAbuseCommand.Execute(null);
            // AbuseReported turns true once the report is posted. The message shown through the
            // dialog recorder must be the abuse report text.
            await Until(() => detail.AbuseReported);
            Assert.Equal(Soltanix.Mobile.Core.Resources.CoreResources.AbuseReportMessage, _dialogs.Shown.Last());
        }

        [Fact]
        public async Task DeleteFromTheSettingsMenuRemovesTheClipFromServerAndFeed()
        {
            await SignIn("anna");
            var clip = await Post("Delete me");
            var card = await FeedCard(clip.Id);
            CompositionSettingMessage menu = null;
            var token = Mvx.Resolve<IMvxMessenger>().Subscribe<CompositionSettingMessage>(m => menu = m);
            card.ShowSettingCommand.Execute(null);
            // The settings command only publishes a message carrying the card as its sender.
            Assert.Same(card, menu.Sender);

            card.DeleteCommand.Execute(null);
            // Once main is shown again, Get for the deleted id throws UnauthorizedAccessException.
            await Until(() => TestApp.Dispatcher.Shown.Any(r => r.ViewModelType == typeof(MainViewModel)));
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => Mvx.Resolve<ICompositionRepository>().Get(clip.Id));
            var feed = (await OpenMain()).Feed;
            feed.ActiveFeedFilterType = FeedFilterType.Mostrecent;
            await Until(() => Shown(feed));
            // A reopened feed must still have items, none of them the deleted clip.
            Assert.NotEmpty(feed.CurrentCompositionList);
            Assert.DoesNotContain(feed.CurrentCompositionList, c => c.Item.Id == clip.Id);
        }

        [Fact]
        public async Task OnTheDeviceAVideoIsSharedAndDownloadedAndTheOwnClipDeletedFromItsMenu()
        {
            var name = await SignUp();
            // Uploads 2000 zero bytes as a video and wraps it in a one-track public composition,
            // so the device user owns a clip.
            var video = await Mvx.Resolve<IUploadRepository>().Upload(MediaType.Video, new byte[2000], "Device video", "clip.mp4", CancellationToken.None, false);
            var element = new CompositionElementModel { ContentItemId = video.Id, MediaType = MediaType.Video };
            var clip = await Mvx.Resolve<ICompositionRepository>().PostTrackComposition(new UpdateTrackCompositionApiModel
            {
                Title = "Device clip", Privacy = "Public", Tracks = new List<TrackModel> { new TrackModel { Elements = new List<CompositionElementModel> { element } } }
            });

            // Logs in as the new user, chooses filter item 3, likes, opens the detail page,
            // shares, downloads with a positive answer, goes back, and deletes through the
            // settings menu.
            var output = DeviceTests.Run(_server, "tap intro_login; type loginRegister_email " + name + "@example.com; type loginRegister_password " + name + "-secret; "
                + "tap loginRegister_login; item feed_filter 3; tap itemComposition_like; tap itemComposition_layout; tap compositionDetail_shareVideo; "
                + "tap composition_detail_view_download_button; dialog positive; back; tap itemComposition_settings; dialog Delete; dialog positive");
            // The like shows on both the feed card and the detail page, sharing sends an mp4
            // stream intent, and a download toast appears.
            Assert.Contains("Button #itemComposition_like \"1 like\" (selected)", output);
            Assert.Contains("Button #compositionDetail_like \"1 like\" (selected)", output);
            Assert.Contains("android.intent.action.SEND typ=video/mp4 android.intent.extra.STREAM=file://", output);
            Assert.Contains("toast: \"" + CoreResources.DownloadClipSuccessMessage + "\"", output);
            // After the console run, the server no longer returns the clip.
            await Assert.ThrowsAsync<UnauthorizedAccessException>(() => Mvx.Resolve<ICompositionRepository>().Get(clip.Id));
        }
    }
}
