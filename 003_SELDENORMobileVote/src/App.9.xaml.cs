using SELDENOR.Mobile.Vote.Services;
using SELDENOR.Mobile.Vote.Services.Mock;
using SELDENOR.Mobile.Vote.Src.Views;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote
{
    public partial class App : Application
    {
        public App()
        {
            // Loads the App.xaml resources that the shared templates use, so it must run before
            // any page is created.
            InitializeComponent();

            // Registers a factory, so the data service is built on the mock API.
            ServiceLocator.Instance.Register<DataService>(() => new DataService(new MockApi()));

            MainPage = new VotingView();
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
