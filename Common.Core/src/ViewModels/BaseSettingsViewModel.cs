/*
 * Builds a settings page from links registered statically. RegisterSettingsPage appends a
 * SettingsLink to a process-wide collection, and each settings view model's LoadData groups those
 * links by Section into GroupedSettings. Init loads this data first and then records a page view.
 * Each SettingsLink offers a command that navigates to its view model type with its stored
 * parameters. Share and Logout throw unless a subclass overrides them.
 */
using Common.Core;
using Common.Core.Ads;
using Common.Core.Services;
using Common.Core.Utils;
using Cirrious.CrossCore;
using Cirrious.CrossCore.Converters;
using Cirrious.MvvmCross.ViewModels;
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Common.Core.ViewModels
{
    public abstract class BaseSettingsViewModel : BasePageViewModel
    {
        private readonly ICoreSettings _settings;

        public ObservableCollection<SettingsLink> SettingsLinks
        {
            get { return _settingsLinks; }
        }

        private ObservableCollection<StringKeyGroup<SettingsLink>> _groupedSettings;
        public ObservableCollection<StringKeyGroup<SettingsLink>> GroupedSettings
        {
            get { return _groupedSettings; }
            set { _groupedSettings = value; RaisePropertyChanged(() => GroupedSettings); }
        }

        /// <summary>
        /// Static, so links registered before any settings view model exists are shared by every
        /// instance; nothing removes entries, and duplicates are kept.
        /// </summary>
        private static ObservableCollection<SettingsLink> _settingsLinks = new ObservableCollection<SettingsLink>();

        public static void RegisterSettingsPage(Type settingsPageType, string label, string section, IMvxBundle parameters = null)
        {
            _settingsLinks.Add(new SettingsLink { Label = label, Section = section, ViewModelType = settingsPageType, Parameters = parameters });
        }

        /// <summary>
        /// Limits the target to BasePageViewModel subclasses at compile time, then forwards to the
        /// Type-based overload, which has no such check.
        /// </summary>
        public static void RegisterSettingsPage<T>(string label, string section, IMvxBundle parameters = null) where T : BasePageViewModel
        {
            RegisterSettingsPage(typeof(T), label, section, parameters);
        }

        #region constructor

        public BaseSettingsViewModel(IAnalytics analytics, ICoreSettings settings)
            : base(analytics)
        {
            _settings = settings;
        }

        #endregion

        #region methods

        public virtual void Init()
        {
            LoadData();
            Analytics.TrackPageView(this);
        }

        public virtual void LoadData()
        {
            IsLoading = true;

            // Groups are rebuilt from the shared links on each call, so links registered after
            // Init appear only once LoadData runs again.
            GroupedSettings = StringKeyGroup<SettingsLink>.CreateGroups(_settingsLinks, s => s.Section, false);

            IsLoading = false;
        }

        public virtual string VersionInfo
        {
            get { return _settings.VersionInfo; }
        }

      
        /// <summary>
        /// Each read creates a new MvxCommand bound to the virtual Share method.
        /// </summary>
        public ICommand ShareCommand
        {
            get { return new MvxCommand(Share); }
        }

        public ICommand LogoutCommand
        {
            get { return new MvxCommand(Logout); }
        }

        #endregion

        #region virtual methods

        /// <summary>
        /// The base version throws, so executing ShareCommand or LogoutCommand fails unless a
        /// subclass overrides these methods.
        /// </summary>
        protected virtual void Share()
        {
            throw new NotImplementedException();
        }

        protected virtual void Logout()
        {
            throw new NotImplementedException();
        }

        #endregion
    }

    public class SettingsLink : BaseViewModel
    {
        public string Label { get; set; }
        public string Section { get; set; }
        public Type ViewModelType { get; set; }
        public IMvxBundle Parameters { get; set; }

        public ICommand NavigateToCommand
        {
            // Navigates using the type and bundle stored at registration; a null Parameters is
            // passed on as null.
            get { return new MvxCommand(() => ShowViewModel(ViewModelType, Parameters)); }
        }
    }		
}
