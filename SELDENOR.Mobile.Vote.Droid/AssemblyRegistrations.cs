using Xamarin.Forms;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Vote.Droid.Renderers;

// Services and renderers the shared code asks DependencyService and the renderer registry for.
[assembly: Dependency(typeof(SELDENOR.Mobile.Vote.Droid.Analytics.MobileAnalytics))]
[assembly: Dependency(typeof(SELDENOR.Mobile.Vote.Droid.Audio.AudioService))]
[assembly: Dependency(typeof(SELDENOR.Mobile.Vote.Droid.Platform.Hub.DroidConnectionStringUtility))]
[assembly: Dependency(typeof(SELDENOR.Mobile.Vote.Droid.Platform.Monitoring.AppCenterMobileAnalyticsProvider))]
[assembly: ResolutionGroupName("SELDENOR.Mobile.Vote")]
[assembly: ExportEffect(typeof(SELDENOR.Mobile.Vote.Droid.Effects.SliderEffect), "SliderEffect")]
[assembly: ExportRenderer(typeof(HeaderedContentPage), typeof(HeaderedContentPageRenderer))]
[assembly: ExportRenderer(typeof(ClickableImage), typeof(ClickableImageRenderer))]
[assembly: ExportRenderer(typeof(GradientView), typeof(GradientViewRenderer))]
[assembly: ExportRenderer(typeof(CircularSlider), typeof(CircularSliderRenderer))]
[assembly: ExportRenderer(typeof(InfiniteScrollView), typeof(InfiniteScrollViewRenderer))]
