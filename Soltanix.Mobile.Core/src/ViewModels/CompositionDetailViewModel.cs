/*
 * Loads one composition by id and builds the detail page's child view models from it: the
 * composition item, its author, and the author's full profile. The page also offers commands to
 * report the composition for abuse, open a tag search, and scroll to the comments. Init must run
 * first. It stores the id that ReportAbuse posts and fills Composition, User and UserProfile,
 * which stay null until then or if loading fails. Init and ReportAbuse both drive the same
 * IsLoading flag.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Cirrious.CrossCore;
using Cirrious.MvvmCross.ViewModels;
using Common.Core.Services;
using Common.Core.Utils;
using Common.Core.ViewModels;
using Soltanix.Mobile.Core.Data;
using Soltanix.Mobile.Core.Models;
using Soltanix.Mobile.Core.Resources;
using Chance.MvvmCross.Plugins.UserInteraction;
using Soltanix.Mobile.Core.Services;

namespace Soltanix.Mobile.Core.ViewModels
{
        public class CompositionDetailViewModel : BasePageViewModel
        {
                private readonly ICompositionRepository _compositionRepository;
                /// <summary>
                /// Unlike the composition repository, this one is not injected through the
                /// constructor. It is resolved from the Mvx container, so it must be registered
                /// before this view model is constructed.
                /// </summary>
                private readonly IAbuseRepository _abuseRepository;
                private bool _scrollToComments;
                private bool _abuseReported;
                /// <summary>
                /// Set by Init and later sent as the reported content id; it is zero until Init
                /// runs.
                /// </summary>
                private int _compositionId;
                private Items.CompositionViewModel _composition;
                private Items.UserViewModel _user;
                private UserProfileViewModel _userProfile;

                public CompositionDetailViewModel(IAnalytics analytics, ICompositionRepository compositionRepository) : base(analytics)
                {
                        _compositionRepository = compositionRepository;
                        _abuseRepository = Mvx.Resolve<IAbuseRepository>();
                }

                /// <summary>
                /// The steps depend on each other in order: the fetched composition supplies
                /// composition.User for User, and User.Id drives the profile load. If any awaited
                /// step throws, the properties after it stay unset. Exceptions other than the two
                /// caught types reach the caller, after the finally block has cleared IsLoading.
                /// </summary>
                public async Task Init(int id, bool scrollToComments)
                {
                        // Assigned before any await, so a view bound at navigation can read the
                        // flag while the composition is still loading.
                        ScrollToComments = scrollToComments;
                        IsLoading = true;
                        var userRepository = Mvx.Resolve<IUserRepository>();
                        // Stored before the fetch, so ReportAbuse still has the right id even when
                        // the fetch below throws.
                        _compositionId = id;
                        try
                        {
                                var composition = await _compositionRepository.Get(_compositionId);
                                Composition =
                                        new Items.CompositionViewModel(Mvx.Resolve<ILikeRepository>(),
                                                Mvx.Resolve<ICommentRepository>(), userRepository, _compositionRepository, composition, this);
                                User = new Items.UserViewModel(composition.User, userRepository);
                                UserProfile = new UserProfileViewModel(Analytics, userRepository,
                                        Mvx.Resolve<IAccountService>(), Mvx.Resolve<ISettings>());
                                // Awaited inside the try, so unauthorized or web failures while
                                // loading the profile go through the same handlers as the
                                // composition fetch.
                                await UserProfile.Init(User.Id);
                        }
                        catch (UnauthorizedAccessException e)
                        {
                                // Navigation to the login page happens only when the handler
                                // returns true; otherwise the exception is swallowed and the page
                                // stays without data.
                                if (this.HandleUnauthorizedAccess(e))
                                {
                                        ShowViewModel<LoginRegisterViewModel>();
                                }
                        }
                        catch (WebException e)
                        {
                                this.HandleWebException(e);
                        }
                        finally
                        {
                                // Reached after success and after any exception, so the loading
                                // state always clears.
                                IsLoading = false;
                        }
                }

                /// <summary>
                /// Set true by Init or ScrollToCommentCommand; nothing in this class sets it back
                /// to false.
                /// </summary>
                public bool ScrollToComments
                {
                        get { return _scrollToComments; }
                        set { SetProperty(ref _scrollToComments, value); }
                }

                /// <summary>
                /// Turns true only after a successful post and after the confirmation alert's task
                /// completes; a failed post leaves it unchanged.
                /// </summary>
                public bool AbuseReported
                {
                        get { return _abuseReported; }
                        set { SetProperty(ref _abuseReported, value); }
                }

                public Items.CompositionViewModel Composition
                {
                        get { return _composition; }
                        set { SetProperty(ref _composition, value); }
                }

                public Items.UserViewModel User
                {
                        get { return _user; }
                        set { SetProperty(ref _user, value); }
                }

                public UserProfileViewModel UserProfile
                {
                        get { return _userProfile; }
                        set { SetProperty(ref _userProfile, value); }
                }

                /// <summary>
                /// async void because MvxCommand takes a plain Action; exceptions thrown after the
                /// try block, such as from AlertAsync, are not observed by the caller.
                /// </summary>
                private async void ReportAbuse()
                {
                        // The report carries only the composition id, so calling this before Init
                        // has run would send id 0.
                        var abuseReport = new Models.AbuseApiModel
                        {
                                ContentItemId = _compositionId,
                        };
                        IsLoading = true;
                        try
                        {
                                await _abuseRepository.Post(abuseReport);
                        }
                        catch (Exception)
                        {
                                // Every failure type is caught here, so loading ends before the
                                // error dialog and the early return leaves AbuseReported false.
                                IsLoading = false;
                                await Mvx.Resolve<IUserInteraction>().AlertAsync(CoreResources.AbuseReportErrorMessage,
                                        CoreResources.AbuseReportError);
                                return;
                        }
                        IsLoading = false;
                        // The flag below is set only once this awaited alert finishes, so bindings
                        // see AbuseReported change after the dialog, not before.
                        await Mvx.Resolve<IUserInteraction>().AlertAsync(CoreResources.AbuseReportMessage, CoreResources.AbuseReport);
                        AbuseReported = true;
                }

                private void GoToTagSearch(string tag)
                {
                        // The anonymous object's property name "searchTerm" becomes the navigation
                        // parameter name the search page receives.
                        ShowViewModel<SearchViewModel>(new {searchTerm = tag});
                }

                public ICommand ReportAbuseCommand
                {
                        // Each read of the property creates a new command instance wrapping
                        // ReportAbuse.
                        get { return new MvxCommand(ReportAbuse); }
                }

                public ICommand GoToTagSearchCommand
                {
                        // The command parameter is passed straight through as the tag. For
                        // example, executing it with "rock" navigates with searchTerm = "rock".
                        get { return new MvxCommand<string>(t => GoToTagSearch(t)); }
                }

                public ICommand ScrollToCommentCommand
                {
                        get
                        {
                                return new MvxCommand(() =>
                                {
                                        // This only raises the flag. Executing the command while
                                        // the flag is already true sets the same value again and
                                        // changes nothing.
                                        ScrollToComments = true;
                                });
                        }
                }
        }
}
