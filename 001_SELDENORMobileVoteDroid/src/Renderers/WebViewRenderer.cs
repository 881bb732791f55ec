using System.ComponentModel;
using Android.Content;
using Xamarin.Forms.Platform.Android;

namespace SELDENOR.Mobile.Vote.Droid.Renderers
{
	/// <summary>
	/// Drops property changes that arrive after disposal, so the base renderer does not touch a
	/// disposed native web view.
	/// </summary>
	public class WebViewRenderer : Xamarin.Forms.Platform.Android.WebViewRenderer
	{
        private bool _disposed;

		public WebViewRenderer(Context context) : base(context)
		{
		}

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_disposed)
            {
                return;
            }

            base.OnElementPropertyChanged(sender, e);
        }

        protected override void Dispose(bool disposing)
        {
            // A second Dispose call returns at once, so base.Dispose runs only once.
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            base.Dispose(disposing);
        }
	}
}
