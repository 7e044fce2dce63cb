/*
 * Covers profiles, following, search, tag search and the welcome and friends prompts shown after
 * sign-in. Users sign in either as seeded accounts with a password, or through the provider flow
 * with generated addresses, which creates them on first use. Commands start async void work, so
 * Run installs a counting SynchronizationContext while the command is invoked and then waits until
 * all that work has finished, instead of polling for a result. Shown builds the view model of the
 * last recorded navigation with the MvvmCross loader, so follow-on screens are created as the app
 * would create them.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Chance.MvvmCross.Plugins.UserInteraction;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.Plugins.File;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Services;
using Common.Core.Services.OAuth;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Enumerations;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Services;
using Soltanix.Mobile.Core.Services.RateMyApp;
using Soltanix.Mobile.Core.ViewModels;
using Soltanix.Mobile.Core.ViewModels.Items;
using Xunit;

namespace Soltanix.Tests
{
    /// <summary>Profiles, following, search, tag search, the welcome and Facebook-friends prompts.</summary>
    [Collection("Mvx")]
    public class ProfileSearchTests
    {
        /// <summary>
        /// Needed to hand the server address to the device run.
        /// </summary>
        private readonly ServerFixture _server;

        public ProfileSearchTests(ServerFixture server)
        {
            _server = server;
            TestApp.Start(server.Url);
            Mvx.RegisterSingleton<IAnalytics>(new NoAnalytics());
            Mvx.RegisterSingleton<IUserInteraction>(new TestApp.Dialogs());
            // File storage goes to the system temp folder.
            Mvx.RegisterSingleton<IMvxFileStore>(new MvxFileStore(System.IO.Path.GetTempPath()));
            Mvx.RegisterSingleton<IRateMyAppService>(new TestApp.NoRating());
            TestApp.Settings.IsPhone = true;
            TestApp.Settings.StartCount = 1; // no rate prompt (and its 5 s wait) in MainViewModel.Init
        }

        /// <summary>Counts the async void work a command starts, so a test can wait for it to end.</summary>
        private class Ops : SynchronizationContext
        {
            /// <summary>
            /// Async void methods call OperationStarted on the current context when they begin and
            /// OperationCompleted when they end, so this counts work still running; Interlocked
            /// keeps it right across threads.
            /// </summary>
            public int Running;
            public override void OperationStarted() { Interlocked.Increment(ref Running); }
            public override void OperationCompleted() { Interlocked.Decrement(ref Running); }
        }

        private static async Task Run(Action command)
        {
            var ops = new Ops();
            var outer = SynchronizationContext.Current;
            // The counting context is current only while the command is invoked and is restored in
            // finally, even if the command throws.
            SynchronizationContext.SetSynchronizationContext(ops);
            try { command(); } finally { SynchronizationContext.SetSynchronizationContext(outer); }
            // If the command starts no async void work, Running is already 0 and the wait returns
            // at once.
            await Until(() => ops.Running == 0);
        }

        private static async Task Until(Func<bool> done)
        {
            // Polls up to 500 times at 20 ms, about 10 s, then asserts once more so a timeout
            // fails the test.
            for (var i = 0; i < 500 && !done(); i++)
                await Task.Delay(20);
            Assert.True(done());
        }

        /// <summary>Builds the view model the last navigation asked for, as the presenter does.</summary>
        private static T Shown<T>()
        {
            // The cast throws if the last navigation was for a different view model type.
            return (T)new MvxViewModelLoader().LoadViewModel(TestApp.Dispatcher.Shown.Last());
        }

        private static async Task SignIn(string email, string password)
        {
            TestApp.Settings.Token = await Mvx.Resolve<IAuthenticationRepository>().Authenticate(email, password);
        }

        /// <summary>Signs in (a new user on first use) with the Facebook stand-in's account for this e-mail.</summary>
        private static async Task FacebookSignIn(string email)
        {
            // Login starts first so there is a pending sign-in page for AnswerSignIn to answer;
            // the credentials it returns are then exchanged for an app token.
            var login = Mvx.Resolve<IOAuthLogin>().Login(OAuthProvider.Facebook);
            await TestApp.AnswerSignIn(email);
            TestApp.Settings.Token = await Mvx.Resolve<IAuthenticationRepository>().AuthenticateExternal(await login);
        }

        [Fact]
        public async Task ProfileTabShowsOwnProfileAndAFollowerOpensTheirs()
        {
            await SignIn("anna@example.com", "anna-secret");
            var main = Mvx.IocConstruct<MainViewModel>();
            // Switching the active tab to the profile starts its load, which Run waits for.
            await Run(() => main.ActiveTabViewModel = main.Profile);
            Assert.Equal("Anna Berg", main.Profile.User.Name);
            Assert.Equal(new[] { "Morning run" }, main.Profile.CompositionsViewModel.Compositions.Select(c => c.Title));
            Assert.Equal(1, main.Profile.FollowingCount);

            // Opening a follower navigates to their profile; its clips load in the background,
            // hence the wait.
            main.Profile.FollowerViewModel.Users.Single(u => u.Name == "Ben Stone").NavigateToCommand.Execute(null);
            var ben = Shown<UserProfileViewModel>();
            await Until(() => ben.CompositionsViewModel.Compositions.Count == 1);
            Assert.Equal("Ben Stone", ben.User.Name);
            Assert.Equal(new[] { "Beach day" }, ben.Compositions.Select(c => c.Title));
            Assert.Equal(1, ben.FollowerCount);

            // A refresh must keep the same single clip, not add a second copy.
            await ben.RefreshComposition();
            Assert.Equal(new[] { "Beach day" }, ben.CompositionsViewModel.Compositions.Select(c => c.Title));
        }

        [Fact]
        public async Task ProfileLoadsEachPageOnceWhileOneIsLoading()
        {
            // A fresh user with 30 private clips; after the first page, two concurrent
            // LoadMoreData calls must not fetch the same page twice, so there are 30 distinct ids
            // and 30 items.
            var name = Guid.NewGuid().ToString("N");
            TestApp.Settings.Token = (await Mvx.Resolve<IAccountRepository>().Register(name + "@example.com", name + "-secret", "New User")).AccessToken;
            for (var i = 0; i < 30; i++)
                await Mvx.Resolve<ICompositionRepository>().Post(new Composition { Title = "Clip " + i, Privacy = PrivacyType.Private });
            var profile = Mvx.IocConstruct<UserProfileViewModel>();
            await profile.Init();
            await profile.RefreshComposition();
            await Task.WhenAll(profile.LoadMoreData(), profile.LoadMoreData());
            Assert.Equal(30, profile.Compositions.Select(c => c.Item.Id).Distinct().Count());
            Assert.Equal(30, profile.Compositions.Count);
        }

        [Fact]
        public async Task FollowAndUnfollowChangeTheServerAndTheCaption()
        {
            await SignIn("anna@example.com", "anna-secret");
            var users = Mvx.Resolve<IUserRepository>();
            // The user is found by name search and wrapped in a UserViewModel.
            var cleo = new UserViewModel((await Mvx.Resolve<ISearchRepository>().Get("cleo")).Users.Single(), users);

            // The first toggle follows (server follower count 1) and the second unfollows (back to
            // 0).
            await Run(() => cleo.FollowUnFollowCommand.Execute(null));
            Assert.True(cleo.IsFollowedByCurrentUser);
            Assert.Equal(1, (await users.GetProfile(cleo.Id)).FollowerCount);

            await Run(() => cleo.FollowUnFollowCommand.Execute(null));
            Assert.False(cleo.IsFollowedByCurrentUser);
            Assert.Equal(0, (await users.GetProfile(cleo.Id)).FollowerCount);
        }

        [Fact]
        public async Task AFollowTheServerRefusesLeavesTheCaption()
        {
            await SignIn("anna@example.com", "anna-secret");
            var users = Mvx.Resolve<IUserRepository>();
            // Following oneself is refused by the server, so the flag and the caption must stay as
            // they were.
            var self = new UserViewModel(await Mvx.Resolve<IAccountRepository>().Get(), users);
            var caption = self.FollowUnfollowCommandCaption;

            await Run(() => self.FollowUnFollowCommand.Execute(null));
            Assert.False(self.IsFollowedByCurrentUser);
            Assert.Equal(caption, self.FollowUnfollowCommandCaption);
        }

        [Fact]
        public async Task SearchFillsBothTabsShowsEmptyStateAndClears()
        {
            await SignIn("anna@example.com", "anna-secret");
            // The main search command navigates, and Shown builds the resulting SearchViewModel.
            Mvx.IocConstruct<MainViewModel>().SearchCommand.Execute(null);
            var search = Shown<SearchViewModel>();
            // With an empty term both tabs get results, so neither empty flag is set.
            await Run(() => search.SearchCommand.Execute(null));
            Assert.False(search.CompositionSearchResultWasEmpty || search.UserSearchResultWasEmpty);

            // This term matches a user name only, so the clip tab reports empty.
            search.SearchTerm = "berg";
            await Run(() => search.SearchCommand.Execute(null));
            Assert.Equal(new[] { "Anna Berg" }, search.UserListViewModel.Users.Select(u => u.Name));
            Assert.True(search.CompositionSearchResultWasEmpty);
            Assert.False(search.CompositionsViewModel.HasCompositions);

            // This term matches a clip only, so the user tab reports empty.
            search.SearchTerm = "beach";
            await Run(() => search.SearchCommand.Execute(null));
            Assert.Equal(new[] { "Beach day" }, search.CompositionsViewModel.Compositions.Select(c => c.Title));
            Assert.True(search.UserSearchResultWasEmpty);

            // Clearing resets the term to an empty string, empties the results and lowers both
            // empty flags.
            await Run(() => search.ClearSearchCommand.Execute(null));
            Assert.Equal("", search.SearchTerm);
            Assert.Empty(search.CompositionResult);
            Assert.False(search.CompositionSearchResultWasEmpty || search.UserSearchResultWasEmpty);

            // A new push service is registered for the sign-out path; the expired token makes the
            // search fail as unauthorized and navigate to login.
            Mvx.RegisterSingleton<IPushNotificationService>(new TestApp.RecordingPush());
            TestApp.Settings.Token = "expired-token";
            search.SearchTerm = "beach";
            search.SearchCommand.Execute(null);
            await Until(() => TestApp.Dispatcher.Shown.Last().ViewModelType == typeof(LoginRegisterViewModel));
        }

        [Fact]
        public async Task TagInADescriptionOpensTheSearchForIt()
        {
            await SignIn("anna@example.com", "anna-secret");
            var search = Mvx.IocConstruct<SearchViewModel>();
            search.SearchTerm = "beach day";
            // The term matches a single clip, whose tag command with a tag opens a new search for
            // that tag.
            await search.LoadData();

            search.CompositionResult.Single().GoToTagSearchCommand.Execute("#summer");
            var tagSearch = Shown<SearchViewModel>();
            Assert.Equal("#summer", tagSearch.SearchTerm);
            await Until(() => tagSearch.CompositionResult.Count == 1);
            Assert.Equal("Beach day", tagSearch.CompositionResult[0].Title);
        }

        [Fact]
        public async Task WelcomeAndFacebookFriendsPromptAfterSignIn()
        {
            // A seeded password account: the welcome shows and the friends prompt does not.
            await SignIn("cleo@example.com", "cleo-secret");
            var main = Mvx.IocConstruct<MainViewModel>();
            await main.Init();
            Assert.True(main.ShowWelcome);
            Assert.False(main.ShowFbConnectPopup);

            // Three fresh provider accounts share a tag: b and c are created first, then a signs
            // in last, stays signed in and follows c.
            var tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            await FacebookSignIn("b" + tag + "@example.com");
            var b = (await Mvx.Resolve<IAccountRepository>().Get()).Id;
            await FacebookSignIn("c" + tag + "@example.com");
            var c = (await Mvx.Resolve<IAccountRepository>().Get()).Id;
            await FacebookSignIn("a" + tag + "@example.com");
            await Mvx.Resolve<IUserRepository>().PostRelation(c);

            main = Mvx.IocConstruct<MainViewModel>();
            await main.Init();
            // For a, the friends prompt replaces the welcome and lists b as not yet followed.
            Assert.StartsWith("a" + tag, main.UserName);
            Assert.True(main.ShowFbConnectPopup);
            Assert.False(main.ShowWelcome);
            Assert.Contains(main.FbFriends, f => f.Id == b && !f.IsFollowedByCurrentUser);

            // Follow all must leave both b and c followed, c having been followed already.
            await Run(() => main.FollowAllCommand.Execute(null));
            var users = Mvx.Resolve<IUserRepository>();
            Assert.True((await users.GetProfile(b)).UserProfile.IsFollowedByCurrentUser);
            Assert.True((await users.GetProfile(c)).UserProfile.IsFollowedByCurrentUser);

            // Hiding the friends prompt reveals the welcome, and hiding that removes it.
            main.HideFbConnectFriendsCommand.Execute(null);
            Assert.True(main.ShowWelcome);
            main.HideWelcomeCommand.Execute(null);
            Assert.False(main.ShowWelcome);
        }

        [Fact]
        public async Task DeviceShowsTheFacebookFriendsPromptOnAndroidSettings()
        {
            // Android settings answer "" for a flag never saved, where the test settings answer null.
            var tag = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The account for x exists before the device run, which signs in y through the UI and
            // must show the friends prompt listing x with the welcome gone.
            await FacebookSignIn("x" + tag + "@example.com");
            var output = DeviceTests.Run(_server, "tap intro_login; tap loginRegister_facebook; type oauth_account y" + tag + "@example.com; dialog Sign in");
            Assert.Contains("RelativeLayout #mainView_welcomePopup (gone)", output);
            // Carriage returns are removed so the newline check holds whatever line endings the
            // output uses.
            Assert.Contains("RelativeLayout #mainView_fbConnectPopup\n", output.Replace("\r", ""));
            Assert.Contains("TextView #itemUser_name \"x" + tag + "\"", output);
        }
    }
}
