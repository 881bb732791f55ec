using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Behaviors
{
    /// <summary>
    /// Keeps the web view on its own page: a link the user follows inside it opens in the
    /// browser instead.
    /// </summary>
    public class WebViewNavigationBehavior : Behavior<WebView>
    {
        protected override void OnAttachedTo(WebView bindable)
        {
            base.OnAttachedTo(bindable);
            bindable.Navigating += OnNavigating;
        }

        protected override void OnDetachingFrom(WebView bindable)
        {
            bindable.Navigating -= OnNavigating;
            base.OnDetachingFrom(bindable);
        }

        private static void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            if (e.NavigationEvent == WebNavigationEvent.NewPage && sender is WebView webView
                && webView.Source is UrlWebViewSource source && source.Url != e.Url
                && System.Uri.TryCreate(e.Url, System.UriKind.Absolute, out var uri))
            {
                e.Cancel = true;
                Device.OpenUri(uri);
            }
        }
    }
}
