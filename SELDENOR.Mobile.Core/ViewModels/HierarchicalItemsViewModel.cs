/*
 * Shows one level of a hierarchical menu whose content is downloaded from a configuration URL, and
 * turns a tapped item into the matching navigation. The page loads the config on start when the
 * device is online, and a refresh command reloads it. Selecting a hierarchical item opens a new
 * instance of this view model for the child URL. It passes along the same services, program and
 * function plus the item's title, so nested levels share state and only the URL and title change.
 */
using System.Threading.Tasks;
using SELDENOR.Mobile.Core.Models.Config;
using SELDENOR.Mobile.Core.Models.Hierarchical;
using SELDENOR.Mobile.Core.Models.NavigationParameters;
using SELDENOR.Mobile.Core.Helpers;
using SELDENOR.Mobile.Core.Interfaces;

using SELDENOR.Mobile.Core.Models.Gallery;
using GalaSoft.MvvmLight.Command;

namespace SELDENOR.Mobile.Core.ViewModels
{
    public class HierarchicalItemsViewModel : BaseViewModel, IApplicationFunctionViewModel
    {
        /// <summary>
        /// Drives only the refresh indicator. The first load uses the base IsLoading flag instead,
        /// so the two indicators stay independent.
        /// </summary>
        private bool _isRefreshing;
        private readonly string _configUrl;
        private readonly IDataService _dataService;
        private readonly INativeNavigationService _nativeNavigationService;
        private string _title;
        private HierarchicalConfig _hierarchicalConfig;
        private RelayCommand _refreshHierarchicalListCommand;
        private RelayCommand<HierarchicalElement> _hierarchicalItemSelectedCommand;

        public HierarchicalItemsViewModel(string configUrl, IDataService dataService,
            ProgramViewModel programViewModel, INativeNavigationService nativeNavigationService,
            ApplicationFunction function,
            string title = null)
        {
            _configUrl = configUrl;
            _dataService = dataService;
            ProgramViewModel = programViewModel;
            ApplicationFunction = function;
            _title = title;
            _nativeNavigationService = nativeNavigationService;
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { base.Set(ref _isRefreshing, value); }
        }

        public ProgramViewModel ProgramViewModel { get; private set; }
        public ApplicationFunction ApplicationFunction { get; private set; }

        /// <summary>
        /// An explicit title, as set for nested levels, wins. An empty or null one falls back to
        /// the function's title, and a missing function yields null.
        /// </summary>
        public string Title
        {
            get
            {
                if (!string.IsNullOrEmpty(_title))
                {
                    return _title;
                }
                return ApplicationFunction?.Title;

            }
        }

        public HierarchicalConfig HierarchicalConfig
        {
            get { return _hierarchicalConfig; }
            set { Set(() => HierarchicalConfig, ref _hierarchicalConfig, value); }
        }

        public RelayCommand RefreshHierarchicalListCommand
        {
            get
            {
                return _refreshHierarchicalListCommand ??
                       (_refreshHierarchicalListCommand = new RelayCommand(async () =>
                       {
                           // Set before the reload and cleared after it, so the refresh indicator
                           // covers the whole request.
                           IsRefreshing = true;

                           await GetHierarchicalConfigAsync();
                           MobileAnalytics.TrackEvent("UX", "HierarchicalListRefresh");

                           IsRefreshing = false;
                       }));
            }
        }

        public RelayCommand<HierarchicalElement> HierarchicalItemSelectedCommand
        {
            get
            {
                return _hierarchicalItemSelectedCommand ?? (_hierarchicalItemSelectedCommand =
                    new RelayCommand<HierarchicalElement>(async selectedElement =>
                    {
                        // A null selection does nothing, not even analytics.
                        if (selectedElement == null)
                        {
                            return;
                        }

                        switch (selectedElement.ElementType)
                        {
                            // Images and web views share the gallery details page. The temporary
                            // gallery element copies only the source URL and type, and the
                            // program's design config and app id are passed along.
                            case ElementType.image:
                            case ElementType.webview:
                                var galleryElement = new GalleryElement
                                {
                                    SourceUrl = selectedElement.SourceUrl,
                                    Type = selectedElement.Type
                                };
                                Navigation.NavigateTo("GalleryDetailsPage", new GalleryDetailsViewModel(
                                    galleryElement, ProgramViewModel.ProgramDesignConfig,
                                    ProgramViewModel.App.AppID));
                                break;
                            case ElementType.video:
                                // The item's source is first resolved to a playable URL through
                                // the data service, then handed to the platform's native video
                                // page.
                                var url = await _dataService.GetVideoURLAsync(selectedElement.SourceUrl);
                                _nativeNavigationService.Navigate("VideoPage", url);
                                break;
                            case ElementType.browser:
                                // Opened through the URI service rather than through in-app
                                // navigation.
                                UriService.TryOpenUri(selectedElement.SourceUrl);
                                break;
                            case ElementType.hierarchical:
                                Navigation.NavigateTo("HierarchicalItemsPage",
                                    new HierarchicalItemsViewModel(selectedElement.SourceUrl, _dataService,
                                        ProgramViewModel, _nativeNavigationService,
                                        ApplicationFunction,
                                        selectedElement.Title));
                                break;
                            case ElementType.videodetails:
                                // Receives a parameter object holding the element and program,
                                // rather than a view model.
                                Navigation.NavigateTo("VideoDetailsPage",
                                    new VideoDetailsPageParameter
                                    {
                                        Item = selectedElement,
                                        ProgramViewModel = ProgramViewModel
                                    });
                                break;
                        }

                        // Reached for every non-null selection, including element types that no
                        // case handles; those track an event but navigate nowhere. The label holds
                        // the item's title and element type.
                        MobileAnalytics.TrackEvent("UX", "HierarchicalSelected",
                            $"Név: {selectedElement.Title}, Típus: {selectedElement.ElementType}");
                    }));
            }
        }

        /// <summary>
        /// The public entry point for the first load wraps the fetch in IsLoading. The refresh
        /// command calls the private fetch directly and uses its own flag.
        /// </summary>
        public async Task LoadHierarchicalConfigAsync()
        {
            IsLoading = true;
            await GetHierarchicalConfigAsync();
            IsLoading = false;
        }

        private async Task GetHierarchicalConfigAsync()
        {
            HierarchicalConfig = await _dataService.GetHierarchicalConfigAsync(_configUrl);
        }

        public override async void OnStart()
        {
            base.OnStart();
            if (!ConnectivityService.IsConnected)
            {
                await ShowNoInternetMessage();
            }
            else
            {
                await LoadHierarchicalConfigAsync();
            }

            // Tracked whether or not the device was online.
            MobileAnalytics.TrackScreen("HierarchicalItemsPage", ProgramViewModel.App.AppID,
                ApplicationFunction.ApplicationFunctionId);
        }
    }
}
