using System;
using System.Diagnostics;
using System.Linq;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Vote.Model;
using SELDENOR.Mobile.Vote.Services;
using SELDENOR.Mobile.Vote.Services.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELDENOR.Mobile.Vote
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the services are read from the resources
            // the XAML loads; called earlier, nothing would be registered.
            RegisterServices();
        }

        private void RegisterServices()
        {
            // Only resource values that implement IServiceBase are registered; other resources are
            // ignored.
            var services = App.Current.Resources.Values.OfType<IServiceBase>();

            foreach (var service in services)
            {
                ServiceLocator.RegisterService(service);
            }
        }

        internal DataTemplate CreateQuizTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                var quizControl = new QuizControl();

                // The paths bind against the item's BindingContext, so each item must expose
                // QuizData, QuizAnswers, AvailableQuizCredit, QuizStatistics and IsAnswerLimit.
                quizControl.SetBinding(QuizControl.DataProperty, new Binding("QuizData"));
                quizControl.SetBinding(QuizControl.AnswersProperty, new Binding("QuizAnswers"));
                quizControl.SetBinding(QuizControl.AvailableCreditProperty, new Binding("AvailableQuizCredit"));
                quizControl.SetBinding(QuizControl.ChartDataProperty, new Binding("QuizStatistics"));
                // TwoWay so the control can push a reached answer limit back to the item.
                quizControl.SetBinding(QuizControl.IsAnswerLimitProperty, new Binding("IsAnswerLimit", BindingMode.TwoWay));

                grid.Children.Add(quizControl);
                return grid;
            });
        }

        internal DataTemplate CreateUnsupportedContentTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid { Padding = new Thickness(12) };
                var label = new Label
                {
                    Text = "A tartalmat a program jelenlegi verziójával nem lehet megjeleníteni.",
                    LineBreakMode = LineBreakMode.WordWrap,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Center
                };

                // The binding is relative to the item, so the text colour comes from the item's
                // ProgramViewModel; the converter must exist in the application resources or the
                // lookup throws.
                label.SetBinding(Label.TextColorProperty,
                    new Binding("ProgramViewModel.ProgramDesignConfig.AppDesign.TextColor",
                        converter: (IValueConverter)Resources["StringToColorConverter"]));

                grid.Children.Add(label);
                return grid;
            });
        }

        protected override void OnStart()
        {
            // Handle when your app starts
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // Subscribed in OnStart, so exceptions raised before start are not logged here.
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionHandler);

           // Logs the date only (yyyy-MM-dd), not the time, with the device id and an app start
           // marker.
           AmazonService.Instance.LogEvent(DateTime.Now.ToString("yyyy-MM-dd") + ": " + AmazonService.SELDENOR_DEVICE_ID( "CrossPlatform") + " Vote appstart");
        }

        static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            // The cast assumes ExceptionObject is always an Exception.
            Exception ex = (Exception)e.ExceptionObject;
            // The same text is sent both as an event and as an exception log.
            AmazonService.Instance.LogEvent(DateTime.Now.ToString("yyyy-MM-dd") + ": " + AmazonService.SELDENOR_DEVICE_ID( "CrossPlatform") + " Vote exception   \n" + ex.Message + "\n" + ex.StackTrace + "\n" + ex.InnerException);
            AmazonService.Instance.LogException(DateTime.Now.ToString("yyyy-MM-dd") + ": " + AmazonService.SELDENOR_DEVICE_ID( "CrossPlatform") + " Vote exception   \n" + ex.Message + "\n" + ex.StackTrace + "\n" + ex.InnerException);
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
        }
    }
}
