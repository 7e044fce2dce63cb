/*
 * Tests the notifications inbox, the unread badge, per-type notification settings and push
 * handling against the local API server. Most tests first call LikedAndFollowed, which signs up
 * two new users: one likes the other's public clip and follows them, leaving the owner signed in
 * with two unread notifications. Fresh random users keep these counts apart from data left on the
 * server by other tests, since one server serves the whole collection. Work that the view models
 * and the background notification service finish later is waited on with Until, which polls an
 * async condition.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cirrious.CrossCore;
using Common.Core.Services;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.ViewModels;
using Soltanix.Mobile.Core.ViewModels.Items;
using Soltanix.Mobile.Core.ViewModels.Settings;
using Xunit;

namespace Soltanix.Tests
{
    /// <summary>Notifications inbox and badge, notification settings and push, against the backend stand-in.</summary>
    [Collection("Mvx")]
    public class NotificationsTests
    {
        /// <summary>
        /// Kept so a test can build URLs on the same server, such as a path that does not exist.
        /// </summary>
        private readonly ServerFixture _server;
        /// <summary>
        /// Counts push registrations and unregistrations made by the code under test.
        /// </summary>
        private readonly TestApp.RecordingPush _push;

        public NotificationsTests(ServerFixture server)
        {
            _server = server;
            TestApp.Start(server.Url);
            Mvx.RegisterSingleton<IAnalytics>(new NoAnalytics());
            _push = new TestApp.RecordingPush();
            Mvx.RegisterSingleton<IPushNotificationService>(_push);
        }

        /// <summary>Signs up a new user and leaves the app signed in as them; returns their id.</summary>
        private static async Task<int> SignUp()
        {
            // Eight hex characters from a new Guid give a user name that no earlier test has used
            // on the shared server.
            var name = "n" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // The access token from registration is stored first so the following Get returns the
            // new user.
            TestApp.Settings.Token = (await Mvx.Resolve<IAccountRepository>().Register(name + "@example.com", "secret-" + name, name)).AccessToken;
            return (await Mvx.Resolve<IAccountRepository>().Get()).Id;
        }

        private static async Task Until(Func<Task<bool>> done)
        {
            // Polls up to 100 times at 50 ms, about 5 s, then asserts once more so a timeout fails
            // the test.
            for (var i = 0; i < 100 && !await done(); i++)
                await Task.Delay(50);
            Assert.True(await done());
        }

        /// <summary>A user with a clip that another user liked, and who follows them; returns (clip, follower).</summary>
        private static async Task<(Composition, int)> LikedAndFollowed()
        {
            // The owner's token is saved because SignUp replaces the token with the fan's.
            var owner = await SignUp();
            var ownerToken = TestApp.Settings.Token;
            // The clip is public so another user is able to like it.
            var clip = await Mvx.Resolve<ICompositionRepository>().PostTrackComposition(new UpdateTrackCompositionApiModel { Title = "Mine", Privacy = "Public" });
            var fan = await SignUp();
            // While signed in as the fan: follow the owner, then like the clip, giving the owner
            // one follow and one like notification.
            await Mvx.Resolve<IUserRepository>().PostRelation(owner);
            await Mvx.Resolve<ILikeRepository>().Post(clip);
            // Restoring the owner's token makes every later call in the test see the owner's
            // inbox.
            TestApp.Settings.Token = ownerToken;
            return (clip, fan);
        }

        [Fact]
        public async Task FeedBadgeShowsTheServersUnreadCount()
        {
            await LikedAndFollowed();
            // The feed is built directly with null as its second dependency; its badge comes from
            // the background notification service, whose count arrives later, hence the wait for
            // 2.
            var feed = new FeedViewModel(Mvx.Resolve<IAnalytics>(), null, Mvx.Resolve<IBackgroundNotificationService>());
            var raised = new List<string>();
            feed.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            await Until(() => Task.FromResult(feed.NotificationCount == 2));

            // Opening the inbox must not mark anything read, so the badge stays at 2.
            var inbox = Mvx.IocConstruct<NotificationsViewModel>();
            await inbox.Init();
            Assert.Equal(2, feed.NotificationCount);
            Assert.False(feed.NotificationsBadgeHidden);

            var first = (await Mvx.Resolve<INotificationRepository>().GetNotifications()).Notifications[0];
            // Marking one notification read through the service lowers the feed badge to 1, and
            // the badge-hidden property must have been raised at some point.
            await Mvx.Resolve<IBackgroundNotificationService>().MarkNotificationRead(first.Id);
            await Until(() => Task.FromResult(feed.NotificationCount == 1));
            Assert.Contains("NotificationsBadgeHidden", raised);
        }

        [Fact]
        public async Task FailedCountReadsAsZero()
        {
            await LikedAndFollowed();
            var service = Mvx.Resolve<IBackgroundNotificationService>();
            await service.GetNotifications();
            Assert.Equal(2, service.NotificationCount);

            // A path that does not exist on the running server makes the count request fail; the
            // service must then report 0 instead of keeping 2.
            AbstractRepository.BaseUrl = _server.Url + "nowhere/";
            await service.MarkNotificationRead(1);
            await Until(() => Task.FromResult(service.NotificationCount == 0));
        }

        [Fact]
        public async Task InboxOpensClipOrUserMarksReadAndMarksAllRead()
        {
            var (clip, fan) = await LikedAndFollowed();
            var inbox = Mvx.IocConstruct<NotificationsViewModel>();
            await inbox.Init();
            // The like notification is expected first and the follow second, each with a non-empty
            // relative time.
            Assert.Equal(new[] { ModelResources.LikeNotification, ModelResources.FollowingNotification }, inbox.Notifications.Select(n => n.Message));
            Assert.False(string.IsNullOrEmpty(inbox.Notifications[0].TimeAgo));

            // Opening the like notification shows the clip detail with the clip id and marks that
            // one read on the server, leaving 1 unread.
            inbox.Notifications[0].NavigateToCommand.Execute(null);
            var shown = TestApp.Dispatcher.Shown.Last();
            Assert.Equal(typeof(CompositionDetailViewModel), shown.ViewModelType);
            Assert.Equal(clip.Id.ToString(), shown.ParameterValues.Data["id"]);
            var notifications = Mvx.Resolve<INotificationRepository>();
            await Until(async () => await notifications.GetNotificationCount() == 1);

            // Opening the follow notification shows the follower's profile by profileId.
            inbox.Notifications[1].NavigateToCommand.Execute(null);
            shown = TestApp.Dispatcher.Shown.Last();
            Assert.Equal(typeof(UserProfileViewModel), shown.ViewModelType);
            Assert.Equal(fan.ToString(), shown.ParameterValues.Data["profileId"]);

            // A new owner with two fresh unread notifications is signed in and the inbox reloaded;
            // mark-all must bring both the server count and the view model count to 0.
            await LikedAndFollowed();
            await inbox.Init();
            inbox.MarkAllNotificationsReadCommand.Execute(null);
            await Until(async () => await notifications.GetNotificationCount() == 0);
            await Until(() => Task.FromResult(inbox.NotificationCount == 0));
        }

        [Fact]
        public async Task NotificationSettingsLoadSaveEachSwitchAndOpenTheirPage()
        {
            await SignUp();
            var settings = Mvx.IocConstruct<NotificationSettingsViewModel>();
            await settings.Init();
            // Rows are found by their display text; a new user starts with mail, push and in-app
            // display all on.
            var like = settings.NotificationSettings.Single(s => s.Type == CoreResources.LikeNotification);
            Assert.True(like.SendMail && like.SendPush && like.ShowNotification);

            // Each switch posts on its own, so the second waits for the first to land.
            NotificationSetting saved = null;
            // Reads the saved settings through a new repository and keeps the Like entry in saved,
            // so the last read can be checked after the waits.
            Func<Task<NotificationSetting>> server = async () => saved = (await new NotificationSettingsRepository(TestApp.Settings).Get()).Single(s => s.Type == MailType.Like);
            like.SendPush = false;
            await Until(async () => !(await server()).SendPush);
            like.SendMail = false;
            await Until(async () => !(await server()).SendMail);
            // Turning push and mail off must leave the in-app display switch on.
            Assert.True(saved.ShowNotification && !saved.SendPush);

            like.NavigateToCommand.Execute(null);
            var request = TestApp.Dispatcher.Shown.Last();
            // The page is built from the navigation parameters, as a presenter would, and loads in
            // the background until DataLoaded.
            var page = Mvx.IocConstruct<NotificationSettingPageViewModel>();
            page.Init(request.ParameterValues);
            await Until(() => Task.FromResult(page.DataLoaded));
            Assert.Equal(CoreResources.LikeNotification, page.NotificationSettings.Type);
            Assert.False(page.NotificationSettings.SendPush);
        }

        [Fact]
        public async Task FailedSettingSaveSignsOutToTheLoginScreen()
        {
            await SignUp();
            var settings = Mvx.IocConstruct<NotificationSettingsViewModel>();
            await settings.Init();
            // The token expires after the settings have loaded, so the first save fails as
            // unauthorized and signs out: token cleared, push unregistered once, login shown.
            TestApp.Settings.Token = "expired";

            settings.NotificationSettings[0].ShowNotification = false;
            await Until(() => Task.FromResult(TestApp.Dispatcher.Shown.LastOrDefault()?.ViewModelType == typeof(LoginRegisterViewModel)));
            Assert.Equal("", TestApp.Settings.Token);
            Assert.Equal(1, _push.Unregistered);

            // A row built with no dependencies must still finish loading after its Init.
            var row = new NotificationSettingViewModel();
            row.Init(MailType.Like);
            await Until(() => Task.FromResult(!row.IsLoading));
        }

        [Fact]
        public async Task LikeRegistersPushAndPushOpensClipOrUser()
        {
            var (clip, fan) = await LikedAndFollowed();
            // The like in LikedAndFollowed must have registered push once and raised
            // PushTrustActionCount to 1.
            Assert.Equal(1, _push.Registered);
            Assert.Equal(1, TestApp.Settings.PushTrustActionCount);

            _push.OpenCompositionDetail(clip.Id);
            _push.OpenUserDetail(fan);
            // Push handlers navigate at once, so the last two recorded navigations are checked in
            // the order opened.
            var shown = TestApp.Dispatcher.Shown.Skip(TestApp.Dispatcher.Shown.Count - 2).ToList();
            Assert.Equal(typeof(CompositionDetailViewModel), shown[0].ViewModelType);
            Assert.Equal(clip.Id.ToString(), shown[0].ParameterValues.Data["id"]);
            Assert.Equal(typeof(UserProfileViewModel), shown[1].ViewModelType);
            Assert.Equal(fan.ToString(), shown[1].ParameterValues.Data["profileId"]);
        }
    }
}
