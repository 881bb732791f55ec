/*
 * Base for the app's view models. When constructed, it resolves navigation, URI, dialog and
 * connectivity services from the global ServiceLocator. It keeps a NoInternet flag in step with
 * the connectivity service's change events and offers a standard no-connection alert. A service
 * locator with these services registered must exist before any derived view model is created.
 */
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Views;
using CommonServiceLocator;
using SELDENOR.Mobile.Core.Interfaces;
using IDialogService = SELDENOR.Mobile.Core.Interfaces.IDialogService;

namespace SELDENOR.Mobile.Core.ViewModels
{
    public class BaseViewModel : ViewModelBase
    {
        private readonly INavigationService _navigation;
        private readonly IUriService _uriService;
        private readonly IDialogService _dialogService;
        private readonly IConnectivityService _connectivityService;

        public BaseViewModel()
        {
            _navigation = ServiceLocator.Current.GetInstance<INavigationService>();
            _uriService = ServiceLocator.Current.GetInstance<IUriService>();
            _dialogService = ServiceLocator.Current.GetInstance<IDialogService>();

            _connectivityService = ServiceLocator.Current.GetInstance<IConnectivityService>();
            _connectivityService.ConnectivityChanged += _connectivityService_ConnectivityChanged;
            // The NoInternet setter stores the inverse of the value it is given, so assigning
            // IsConnected true stores false; the event handler below works the same way.
            NoInternet = ConnectivityService.IsConnected;
        }

        void _connectivityService_ConnectivityChanged(object sender, System.EventArgs e)
        {
            // Reads the state from the event's sender, not from the stored service.
            var connectivityService = sender as IConnectivityService;
            NoInternet = connectivityService.IsConnected;
        }

        #region Fields and properties
        private bool _isLoading;
        public bool IsLoading
        {
            get { return _isLoading; }
            set { Set(ref _isLoading, value); }
        }

        public INavigationService Navigation
        {
            get { return _navigation; }
        }

        public IUriService UriService
        {
            get { return _uriService; }
        }

        public IDialogService DialogService
        {
            get { return _dialogService; }
        }

        public IConnectivityService ConnectivityService
        {
            get { return _connectivityService; }
        }

        private bool noInternet = false;
        public bool NoInternet
        {
            get { return noInternet; }
            set { Set(ref noInternet, !value); }
        }
        #endregion

        #region Override Methods
        /// <summary>
        /// Hook that derived view models override to load their data and track the screen when
        /// their page starts.
        /// </summary>
        public virtual void OnStart()
        {
        }
        #endregion


        public async Task ShowNoInternetMessage()
        {
            // Shows a fixed Hungarian-language warning with a single OK button.
            await DialogService.DisplayAlert("Figyelmeztetés",
               "Internet kapcsolat szükséges az alkalmazás futtatásához. Kérem ellenőrizze beállításait!", "OK");
        }
    }
}
