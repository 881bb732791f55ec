using ImageCircle.Forms.Plugin.Abstractions;
using SELDENOR.Mobile.Core;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Vote.Extensions;
using SELDENOR.Mobile.Vote.Models;
using SELDENOR.Mobile.Vote.Pages;
using SELDENOR.Mobile.Vote.Services;
using SELDENOR.Mobile.Vote.Services.Interfaces;
using SELDENOR.Mobile.Vote.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote
{
    public partial class App : Application
    {
        public static bool HasCheckedInitialConnection { get; set; }
        public App ()
        {
            InitializeComponent();

            var dependencyService = new DependencyService();
            // The sync client is initialized before the view models are registered with the same
            // DependencyService.
            var appSyncService = dependencyService.Resolve<IAppSyncService>();
            appSyncService.InitializeSyncClient();
            ViewModelLocator.RegisterDependencies(dependencyService);

            // Only full internet access opens the vote page; every other NetworkAccess value shows
            // NotConnectedPage.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                MainPage = new NotConnectedPage();
            }
            else
            {
                SetMainPageWithProgram();
            }
        }

        private void SetMainPageWithProgram()
        {
            var programViewModel = ViewModelLocator.Resolve<ProgramViewModel>();
            // Not awaited: the VotePage is shown at once and fills in when the program arrives.
            programViewModel.GetCurrentProgramAsync();
            MainPage = new VotePage();
        }

        private DataTemplate CreateSecondContentTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();

                var contentImage = new CachedImage
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Aspect = Aspect.AspectFit
                };
                // The image URL is converted by the UrlToDeviceIdiomSpecificUrlConverter resource,
                // which must be in Resources when the template builds.
                contentImage.SetBinding(CachedImage.ImageUrlProperty,
                    new Binding("SecondContent.ImageUrl",
                        converter: (IValueConverter)Resources["UrlToDeviceIdiomSpecificUrlConverter"]));
                grid.Children.Add(contentImage);

                var shareButton = new CircleImage
                {
                    VerticalOptions = LayoutOptions.End,
                    HorizontalOptions = LayoutOptions.End,
                    WidthRequest = 60d,
                    HeightRequest = 60d,
                    Margin = new Thickness(12d)
                };
                // Fill color comes from the design accent color, with "0.8" passed to
                // StringToColorConverter.
                shareButton.SetBinding(CircleImage.FillColorProperty,
                    new Binding("ProgramViewModel.ProgramDesignConfig.AppDesign.AccentColor",
                        converter: (IValueConverter)Resources["StringToColorConverter"],
                        converterParameter: "0.8"));
                shareButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsShareEnabled"));

                // The share icon is picked per platform from embedded resources.
                var shareIcon = new OnPlatform<ImageSource>
                {
                    Android = (ImageSource)new ImageResourceExtension { Source = "SELDENOR.Mobile.Vote.Images.Icons.Share_Android.png" }.ProvideValue(null),
                    iOS = (ImageSource)new ImageResourceExtension { Source = "SELDENOR.Mobile.Vote.Images.Icons.Share_iOS.png" }.ProvideValue(null)
                };
                shareButton.Source = shareIcon;

                var shareTap = new TapGestureRecognizer();
                shareTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ShareContentCommand"));
                shareButton.GestureRecognizers.Add(shareTap);
                grid.Children.Add(shareButton);

                return grid;
            });
        }

        protected override void OnStart ()
        {
        }

        protected override void OnSleep ()
        {
        }

        protected override void OnResume ()
        {
            // The first resume only swaps in the program page and sets the flag, so the refresh
            // below runs from the second resume onward.
            if (!HasCheckedInitialConnection)
            {
                // Builds a fresh vote page and asks again for the current program, which also
                // covers a start shown as NotConnectedPage.
                SetMainPageWithProgram();
                HasCheckedInitialConnection = true;
                return;
            }
            var votePageViewModel = ViewModelLocator.Resolve<VotePageViewModel>();
            // An empty OperationResult is passed so the vote page reloads its data as if an update
            // had come in.
            votePageViewModel.DataUpdatedHandler(this, new OperationResult<bool>());
            votePageViewModel.IsUSDKClientInitialized = true;
        }
    }
}
