using System;
using System.ComponentModel;
using Android.App;
using Android.Graphics.Drawables;
using Android.Widget;
using SELDENOR.Mobile.Vote.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Xamarin.Forms.Color;

namespace SELDENOR.Mobile.Vote.Droid.Renderers
{
    class HeaderedContentPageRenderer : PageRenderer
	{
        private ActionBar actionBar;
        /// <summary>
        /// The custom action bar view whose logo and sponsor ImageViews are filled in;
        /// UpdateTitleView replaces it with a fresh copy.
        /// </summary>
        private Android.Views.View titleView;
        /// <summary>
        /// Null until OnElementChanged finds a NavigationPage parent; while it is null,
        /// UpdateNavigationBar does nothing.
        /// </summary>
        private NavigationPage navigationPage;

        public HeaderedContentPageRenderer()
        {
			// The Context is cast to an Activity to reach its action bar.
			actionBar = ((Android.App.Activity)Context).ActionBar;
            Android.Views.LayoutInflater inflater = Android.Views.LayoutInflater.FromContext(Context);
			titleView = inflater.Inflate(Resource.Layout.CustomActionBarTitle, null, false);

			var layout = new ActionBar.LayoutParams(
				Android.Views.ViewGroup.LayoutParams.WrapContent,
                Android.Views.ViewGroup.LayoutParams.WrapContent) 
            {
                Gravity = Android.Views.GravityFlags.Center
            };

			actionBar.SetDisplayShowCustomEnabled(true);
			actionBar.SetCustomView(titleView, layout);
			// A transparent drawable takes the icon's place so that no icon shows beside the
			// custom view.
			actionBar.SetIcon(new ColorDrawable(Color.Transparent.ToAndroid()));     
        }

		protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
		{
            // The title is cleared before the base call so the default title text does not appear
            // next to the custom view.
            e.NewElement.Title = string.Empty;
			base.OnElementChanged(e);

			// This is set only once, so later element changes keep the first parent that was
			// found.
			if (navigationPage == null)
            {
				navigationPage = Element.Parent as NavigationPage;    
            }

			if (e.OldElement != null)
			{
				// Unhooking the old page before hooking the new one leaves each page with a single
				// handler.
				e.OldElement.Appearing -= OnElementAppearing;
			}

			Element.Appearing += OnElementAppearing;
		}

        void OnElementAppearing(object sender, EventArgs e)
        {
			UpdateNavigationBar();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

			if (e.PropertyName == HeaderedContentPage.BarTextColorProperty.PropertyName ||
				e.PropertyName == HeaderedContentPage.BarBackgroundColorProperty.PropertyName ||
				e.PropertyName == HeaderedContentPage.BarLogoUrlProperty.PropertyName ||
				e.PropertyName == HeaderedContentPage.BarSponsorLogoUrlProperty.PropertyName)
			{
                UpdateNavigationBar();
			}
        }
            
		private void UpdateNavigationBar()
        {
			if (navigationPage != null && Element != null)
            {
                // Bar values are read as attached bindable properties on the page and then pushed
                // to the NavigationPage, which owns the actual bar.
                navigationPage.BarTextColor = (Color)Element.GetValue(HeaderedContentPage.BarTextColorProperty);
                navigationPage.BarBackgroundColor = (Color)Element.GetValue(HeaderedContentPage.BarBackgroundColorProperty);

				AddProgramLogo(Element.GetValue(HeaderedContentPage.BarLogoUrlProperty) as string);
                AddSponsorLogo(Element.GetValue(HeaderedContentPage.BarSponsorLogoUrlProperty) as string);
            }
        }

		/// <summary>
		/// This is async void, so callers do not wait for it; the image is applied whenever the
		/// cache lookup completes.
		/// </summary>
		private async void AddProgramLogo(string uriString)
		{
            if (!string.IsNullOrEmpty(uriString))
            {
                var logo = titleView.FindViewById<ImageView>(Resource.Id.logo);
				if (uriString.Contains("local://"))
                {
                    // If the logo already shows an image, the custom view is rebuilt first and the
                    // ImageView is looked up again, because the old reference belongs to the
                    // discarded layout.
                    if (logo.Drawable != null)
                    {
                        UpdateTitleView();
						logo = titleView.FindViewById<ImageView>(Resource.Id.logo);
                    }

					logo.SetImageResource(Resource.Drawable.seldenor_logo);
                }
                else
                {
                    var cachedFile = await App.Locator.DataService.GetCachedFileNameAsync(uriString);
                    // A null result from the cache lookup leaves the current image unchanged.
                    if (cachedFile != null)
                    {
                        var bitmap = global::Android.Graphics.BitmapFactory.DecodeFile(cachedFile);
                        logo.SetImageBitmap(bitmap);
                    }
                }
            }
		}

        private async void AddSponsorLogo(string uriString)
        {
            if (!string.IsNullOrEmpty(uriString))
            {
                var cachedFile = await App.Locator.DataService.GetCachedFileNameAsync(uriString);
                // As with the program logo, nothing changes if no cached file is returned.
                if (cachedFile != null)
                {
                    var sponsor = titleView.FindViewById<ImageView>(Resource.Id.sponsor);
                    var bitmap = global::Android.Graphics.BitmapFactory.DecodeFile(cachedFile);
                    sponsor.SetImageBitmap(bitmap);
                }
            }
        }
     
        /// <summary>
        /// Detaches the current custom view and inflates a fresh copy with the same centered
        /// layout. A sponsor image set earlier is not copied over, so the new view gets one only on
        /// a later AddSponsorLogo.
        /// </summary>
        private void UpdateTitleView()
        {
            actionBar.Title = string.Empty;

            actionBar.CustomView.RemoveFromParent();

			Android.Views.LayoutInflater inflater = Android.Views.LayoutInflater.FromContext(Context);
			titleView = inflater.Inflate(Resource.Layout.CustomActionBarTitle, null, false);

			var layout = new ActionBar.LayoutParams(
				Android.Views.ViewGroup.LayoutParams.WrapContent,
				Android.Views.ViewGroup.LayoutParams.WrapContent)
			{
				Gravity = Android.Views.GravityFlags.Center
			};

			actionBar.SetDisplayShowCustomEnabled(true);
			actionBar.SetCustomView(titleView, layout);
        }
	}
}
