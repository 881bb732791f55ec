using SELDENOR.Mobile.Core.Extenstions;
using SELDENOR.Mobile.Core.Options;
using SELDENOR.Mobile.Core.Services;
using SELDENOR.Mobile.Vote.BusinessLogic;
using SELDENOR.Mobile.Vote.BusinessLogic.Services.Interfaces;
using SELDENOR.Mobile.Vote.Resources;
using SELDENOR.Mobile.Vote.Services;
using SELDENOR.Mobile.Vote.Services.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using SELDENOR.Mobile.Vote.BusinessLogic.Extensions;

namespace SELDENOR.Mobile.Vote
{
    public partial class App : Application
    {
        public App()
        {
            // Loads App.xaml, so the shared resources such as SecondContentTemplate exist only
            // after this call.
            InitializeComponent();

            // Runs once per App instance, after the resources are loaded.
            DogCooker();
        }

        protected override void OnStart()
        {

        }
    }
}
