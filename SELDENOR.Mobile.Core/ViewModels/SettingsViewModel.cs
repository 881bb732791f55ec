/*
 * Backs a settings screen that shows a fixed menu of four entries and sends each tapped entry to
 * its page. On start it records a screen view, then loads the app's start configuration into
 * AppSettings without blocking. The two web-view entries read their URLs from that configuration,
 * so they depend on OnStart having finished loading it. The version text comes from the system
 * info service and includes the build number only in QA mode.
 */
namespace SELDENOR.Mobile.Core.ViewModels
{
    using System;
    using System.Collections.Generic;

    using GalaSoft.MvvmLight.Command;

    using Helpers;
    using Interfaces;
    using Models;
    using Models.Config;
    using Models.NavigationParameters;
    using Utils;

    public class SettingsViewModel : BaseViewModel
    {
        #region Fields

        private readonly IDataService _dataService;
        private readonly ISystemInfo _systemInfo;

        private AppSettings _appSettings;

        private RelayCommand<ListItem> _settingsItemSelectedCommand;

        /// <summary>
        /// Menu entries in display order. Each Id is a SettingsType value cast to int, and the
        /// selection command casts it back to choose a destination, so any new entry also needs a
        /// matching case in that switch.
        /// </summary>
        private readonly IEnumerable<ListItem> ButtonsSource = new List<ListItem>
                                                      {
                                                          new ListItem
                                                              {
  
                                                              Id = (int)SettingsType.IMPRESSZUM, IconSource = "SELDENOR.Mobile.Vote.Images.Icons.Impressum.png", Title = "IMPRESSZUM"
                                                              },
                                                          new ListItem
                                                          {
                                                              Id = (int)SettingsType.ASZF, IconSource = "SELDENOR.Mobile.Vote.Images.Icons.Terms.png", Title = "ÁSZF"
                                                          },
                                                          new ListItem
                                                              {
                                                              Id = (int) SettingsType.PUSH, IconSource = "SELDENOR.Mobile.Vote.Images.Icons.PushMessage.png", Title = "PUSH ÜZENETEK"
                                                              },
                                                          new ListItem
                                                              {
                                                              Id = (int) SettingsType.ABOUT, IconSource = "SELDENOR.Mobile.Vote.Images.ApplicationIcon-transparent.png", Title = "NÉVJEGY"
                                                              },
                                                          
                                                      };

        #endregion

        #region Constructor

        public SettingsViewModel(IDataService dataService, ISystemInfo systemInfo)
            {
                _dataService = dataService;
                _systemInfo = systemInfo;
            }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the same fixed list instance every time, so bound views get a static menu with
        /// no collection change notifications.
        /// </summary>
        public IEnumerable<ListItem> SettingsMenuItems => ButtonsSource;

        public AppSettings AppSettings
        {
            get { return _appSettings; }
            // MvvmLight's Set raises property-changed only when the new value differs from the
            // stored one.
            set { Set(ref _appSettings, value); }
        }

        public string ApplicationVersion => _systemInfo.GetApplicationVersion();

        public string ApplicationBuildVersion => _systemInfo.GetApplicationBuildVersion();

        /// <summary>
        /// For example, version "1.2" and build "45" give "1.2 (45)" in QA mode and just "1.2"
        /// otherwise.
        /// </summary>
        public string AppInfo => IsQA ? $"{ApplicationVersion} ({ApplicationBuildVersion})" : ApplicationVersion;

        public bool IsQA => AppStartRepository.IsQAMode;
            #endregion  

        #region RelayCommands

        /// <summary>
        /// Created on first access and cached in the field, so every binding shares one command
        /// instance.
        /// </summary>
        public RelayCommand<ListItem> SettingsItemSelectedCommand => _settingsItemSelectedCommand ?? (
                                                                                       _settingsItemSelectedCommand =
                                                                                       new RelayCommand<ListItem>(
                                                                                           selectedItem =>
                                                                                           {
                                                                                                    // A null selection does nothing.
                                                                                                    if (
    selectedItem != null)
                                                                                                    {
    // An Id that matches no case falls through the switch without navigating.
    switch ((SettingsType)selectedItem.Id)
    {
        case SettingsType.IMPRESSZUM:
            // Both web-view cases dereference AppSettings, which is only assigned after the await
            // in OnStart completes.
            Navigation.NavigateTo("WebViewPage",
                new WebViewPageParameter {Source = AppSettings.ImpressumUrl, Title = "Impresszum"});
            break;
        case SettingsType.ASZF:
            Navigation.NavigateTo("WebViewPage",
                new WebViewPageParameter {Source = AppSettings.TermsUrl, Title = "ÁSZF"});
            break;
        case SettingsType.PUSH:
            Navigation.NavigateTo("PushSettingsPage");
            break;
        case SettingsType.ABOUT:
            Navigation.NavigateTo("AboutPage");
            break;
                                                                                                        }
                                                                                                    }
                                                              }
                                                                                       ));

        #endregion

        /// <summary>
        /// Because this is async void, the caller cannot await the configuration load, and
        /// exceptions from GetStartConfigAsync are not returned to it.
        /// </summary>
        public override async void OnStart()
        {
            base.OnStart();

            // The screen is tracked before the await, so the view is recorded even when loading
            // the configuration fails.
            MobileAnalytics.TrackScreen("SettingsPage");
            AppSettings = await _dataService.GetStartConfigAsync(Constants.MainAppID);
        }
    }
}
