using CommonServiceLocator;
using SELDENOR.Mobile.Core.Interfaces;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Controls
{
    /// <summary>
    /// A red strip that tells the user there is no internet connection; shown only while the
    /// connectivity service reports no connection.
    /// </summary>
    public class InternetStatusBar : ContentView
    {
        private readonly IConnectivityService _connectivity;

        public InternetStatusBar()
        {
            Content = new Label
            {
                Text = "Nincs internetkapcsolat",
                TextColor = Color.White,
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(6)
            };
            BackgroundColor = Color.FromHex("#E3001B");
            _connectivity = ServiceLocator.IsLocationProviderSet ? ServiceLocator.Current.GetInstance<IConnectivityService>() : null;
            if (_connectivity != null)
                _connectivity.ConnectivityChanged += (sender, e) => Device.BeginInvokeOnMainThread(Update);
            Update();
        }

        private void Update()
        {
            IsVisible = _connectivity != null && !_connectivity.IsConnected;
        }
    }
}
