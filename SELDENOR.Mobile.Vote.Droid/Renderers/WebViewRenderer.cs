/*
 * Custom Android renderer that replaces the default for every Xamarin.Forms WebView in the app.
 * When a native control exists, it makes the page honor wide viewports and start zoomed out to fit
 * the width. After disposal, property changes are ignored and repeated Dispose calls do nothing.
 * This keeps later events from reaching the released native view.
 */
using Android.Content;
using System.ComponentModel;
using SELDENOR.Mobile.Vote.Droid.Renderers;
using WebView = Xamarin.Forms.WebView;

[assembly: Xamarin.Forms.ExportRenderer(typeof(WebView), typeof(WebViewRenderer))]
namespace SELDENOR.Mobile.Vote.Droid.Renderers
{
    public class WebViewRenderer : Xamarin.Forms.Platform.Android.WebViewRenderer
    {
        private bool _disposed;

        public WebViewRenderer(Context context) : base(context) { }

        protected override void OnElementChanged(Xamarin.Forms.Platform.Android.ElementChangedEventArgs<WebView> e)
        {

            base.OnElementChanged(e);
            // Control can be null here, so the settings are applied only when a native WebView
            // exists.
            if (Control != null)
            {
                // UseWideViewPort honors the page's viewport width, and LoadWithOverviewMode zooms
                // out so the content width fits the screen.
                Control.Settings.UseWideViewPort = true;
                Control.Settings.LoadWithOverviewMode = true;
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Property changes that arrive after disposal are dropped, so the base renderer never
            // works on the released control.
            if (_disposed)
            {
                return;
            }
            base.OnElementPropertyChanged(sender, e);

        }

        protected override void Dispose(bool disposing)
        {

            // The guard makes base disposal run only once, even if Dispose is called again.
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            base.Dispose(disposing);
            
        }
    }
}
