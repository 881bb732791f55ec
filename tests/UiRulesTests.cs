/*
 * Runs the Xamarin.Forms app in-process, without the device session, and checks rules the UI
 * depends on. Covered are frame type to template mapping, the controls inside the live templates,
 * converter edge cases under a Hungarian culture, navigation by page key with parameters and going
 * back, page constructors that match what navigation passes, and settings that persist across
 * instances. StartApp gives each app a fresh data folder through XDG_DATA_HOME, which is why
 * parallel runs are switched off for the whole assembly.
 */
using System;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Models.Gallery;
using SELDENOR.Mobile.Core.Models.NavigationParameters;
using SELDENOR.Mobile.Core.Models.SignalR;
using SELDENOR.Mobile.Core.ViewModels;
using SELDENOR.Mobile.Vote;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Vote.Converters;
using SELDENOR.Mobile.Vote.Helpers;
using SELDENOR.Mobile.Vote.Views;
using Xamarin.Forms;
using Xunit;

// The UI tests share Application.Current and the locator, and the core tests change XDG_DATA_HOME.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SELDENOR.Mobile.Tests
{
    public class UiRulesTests
    {
        /// <summary>
        /// Each call points XDG_DATA_HOME at a new temporary folder before building the app, so
        /// stored settings from earlier tests do not leak in.
        /// </summary>
        static App StartApp()
        {
            FormsTestPlatform.Init();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            return new App();
        }

        [Theory]
        [InlineData(FrameType.Standard, "SecondScreenStandard")]
        [InlineData(FrameType.Quote, "SecondScreenStandard")]
        [InlineData(FrameType.Message, "SecondScreenMessage")]
        [InlineData(FrameType.FullPageImage, "SecondScreenFullscreenImage")]
        [InlineData(FrameType.WebView, "SecondScreenWeb")]
        [InlineData(FrameType.Video, "SecondScreenVideo")]
        [InlineData(FrameType.Vote, "SecondScreenVote")]
        [InlineData(FrameType.Clicker, "SecondScreenClicker")]
        [InlineData(FrameType.Quiz, "SecondScreenQuiz")]
        [InlineData(FrameType.Rating, "SecondScreenRating")]
        public void SecondScreenShowsTheTemplateOfTheFrameType(FrameType type, string key)
        {
            var app = StartApp();

            // The converter must return the very template instance held in the app's resources
            // under that key, not a copy.
            var template = (DataTemplate)new SecondTypeToDataTemplateConverter().Convert(type, typeof(DataTemplate), null, null);

            Assert.Same(app.Resources[key], template);
            Assert.IsAssignableFrom<View>(template.CreateContent());
        }

        [Fact]
        public void LiveTemplatesHoldTheirControls()
        {
            var app = StartApp();

            var vote = (View)((DataTemplate)app.Resources["SecondScreenVote"]).CreateContent();
            var quiz = (Grid)((DataTemplate)app.Resources["SecondScreenQuiz"]).CreateContent();
            var clicker = (Grid)((DataTemplate)app.Resources["SecondScreenClicker"]).CreateContent();

            // The vote template's VoteControl sits one layout level down, so the layouts' children
            // are searched.
            Assert.Contains(vote.LogicalChildren.OfType<Layout>().SelectMany(l => l.Children), v => v is VoteControl);
            Assert.IsType<QuizControl>(quiz.Children.Single());
            Assert.Contains(clicker.Children, v => v is ClickableImage);
        }

        [Fact]
        public void ConvertersTakeNoFrameNoOpacityAndADotFactorOnAHungarianPhone()
        {
            FormsTestPlatform.Init();
            var culture = System.Globalization.CultureInfo.CurrentCulture;
            // The Hungarian culture uses a decimal comma, which checks that the converters parse
            // their dot-written parameters regardless of culture.
            System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("hu-HU");
            try
            {
                Assert.Null(new SecondTypeToDataTemplateConverter().Convert(null, typeof(DataTemplate), null, null));
                // The parameter "0" sets the opacity, so the colour comes back with alpha 0.
                Assert.Equal(0, ((Color)new StringToColorConverter().Convert("#FF3366", typeof(Color), "0", null)).A);
                // The factor "0.5" must be read with a dot: 300 × 0.5 = 150, even under hu-HU.
                Assert.Equal(150d, new GalleryItemWidthConverter().Convert(300d, typeof(double), "0.5", null));
            }
            finally
            {
                System.Globalization.CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void NavigationOpensTheConfiguredPageWithItsParameterAndGoesBack()
        {
            StartApp();
            App.CreateNavigationPage(new ContentPage());
            var navigation = App.Locator.NavigationService;

            var details = new GalleryDetailsViewModel(new GalleryElement { Type = "image", SourceUrl = "https://cdn.example/a.png", Text = "Kép" }, null, "show1");

            // Page keys are matched without regard to case: gallerydetailspage opens
            // GalleryDetailsPage and reports its key in the registered casing.
            navigation.NavigateTo("gallerydetailspage", details);
            navigation.NavigateTo("WebViewPage", new WebViewPageParameter { Source = "https://example.org/terms", Title = "ÁSZF" });

            // Index 0 is the root page passed to CreateNavigationPage, so the two pages navigated
            // to sit at 1 and 2.
            var stack = Application.Current.MainPage.Navigation.NavigationStack;
            Assert.Same(details, Assert.IsType<GalleryDetailsPage>(stack[1]).BindingContext);
            Assert.Equal("ÁSZF", Assert.IsType<WebViewPage>(stack[2]).Title);
            Assert.Equal("WebViewPage", navigation.CurrentPageKey);

            navigation.GoBack();
            Assert.Equal("GalleryDetailsPage", navigation.CurrentPageKey);
            navigation.GoBack();
            Assert.Single(Application.Current.MainPage.Navigation.NavigationStack);
            // Going back from the root page throws.
            Assert.Throws<InvalidOperationException>(() => navigation.GoBack());
        }

        [Theory]
        [InlineData(typeof(AboutPage), null)]
        [InlineData(typeof(InterstitialPage), null)]
        [InlineData(typeof(LoginPage), null)]
        [InlineData(typeof(SettingsPage), null)]
        [InlineData(typeof(PushSettingsPage), null)]
        [InlineData(typeof(UpdatePage), null)]
        [InlineData(typeof(CommentPage), typeof(CommentViewModel))]
        [InlineData(typeof(FirstScreenPage), typeof(ProgramViewModel))]
        [InlineData(typeof(GalleryDetailsPage), typeof(GalleryDetailsViewModel))]
        [InlineData(typeof(HierarchicalItemsPage), typeof(HierarchicalItemsViewModel))]
        [InlineData(typeof(PollPage), typeof(PollViewModel))]
        [InlineData(typeof(SecondScreenPage), typeof(SecondScreenViewModel))]
        [InlineData(typeof(StandaloneQuizGamePage), typeof(StandaloneQuizGameViewModel))]
        [InlineData(typeof(RatingPage), typeof(RatingViewModel))]
        [InlineData(typeof(VideoDetailsPage), typeof(VideoDetailsPageParameter))]
        [InlineData(typeof(WebViewPage), typeof(WebViewPageParameter))]
        public void EveryPageTakesWhatNavigationPasses(Type page, Type parameter)
        {
            // A page with no parameter must have a parameterless constructor; every other page
            // must have one that takes exactly the parameter type.
            var parameters = parameter == null ? Type.EmptyTypes : new[] { parameter };
            StartApp();

            var constructor = page.GetConstructor(parameters);

            Assert.NotNull(constructor);
            // Pages handed a view model must also load their XAML (the others read head services).
            if (parameter != null && parameter.Name.EndsWith("ViewModel"))
                Assert.IsAssignableFrom<Page>(constructor.Invoke(new object[] { null }));
        }

        [Fact]
        public void SettingsSurviveARestart()
        {
            // A fresh data folder makes the second Settings read only what the first one wrote.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory().FullName);
            var before = new Settings
            {
                CurrentUser = new UserData { UserId = "u1", Provider = "Google", Is18 = true },
                RatingDate = new DateTime(2024, 5, 1),
                StandaloneGSDBModifiedAt = new DateTime(2024, 2, 1)
            };
            before.SetQuizDatabaseModifiedAt("show1", new DateTime(2024, 1, 1));

            // A new instance stands for a restart; it reads the values that were stored.
            var after = new Settings();

            Assert.Equal("u1", after.CurrentUser.UserId);
            Assert.Equal("Google", after.CurrentUser.Provider);
            Assert.Equal(new DateTime(2024, 5, 1), after.RatingDate);
            Assert.Equal(new DateTime(2024, 2, 1), after.StandaloneGSDBModifiedAt);
            Assert.Equal(new DateTime(2024, 1, 1), after.GetQuizDatabaseModifiedAt("show1"));
            // Setting the user to null must also be persisted, so a later instance reads no user.
            after.CurrentUser = null;
            Assert.Null(new Settings().CurrentUser);
        }
    }
}
