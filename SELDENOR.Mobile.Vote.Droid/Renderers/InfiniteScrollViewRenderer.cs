/*
 * Hosts a native InfiniteListView for an InfiniteScrollView element and keeps the selected index
 * in sync in both directions. On attach it creates the control, installs an ImageAdapter of
 * placeholder drawable ids, and subscribes to the control's selection event, which writes the
 * index back into the element. A LocalImages change replaces the adapter only when the new list is
 * non-empty and differs from the current one. Changes to SelectedIndex, SelectedItem or Height
 * push the element's index to the control on the main thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.Content;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Vote.Droid.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace SELDENOR.Mobile.Vote.Droid.Renderers
{
    public class InfiniteScrollViewRenderer : ViewRenderer<InfiniteScrollView, InfiniteListView>
    {
        /// <summary>
        /// This is the same instance as Control, kept with its concrete type.
        /// </summary>
        private InfiniteListView infiniteListView;

        public InfiniteScrollViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<InfiniteScrollView> e)
        {
            // The control is created only once; later element swaps reuse it.
            if (Control == null)
            {
                infiniteListView = new InfiniteListView(Context) {FastScrollEnabled = false};
                SetNativeControl(infiniteListView);
            }

            if (e.NewElement != null)
            {
                // Until LocalImages arrives, the adapter shows four copies of one drawable, each
                // passed as a resource id string.
                infiniteListView.SetAdapter(new ImageAdapter(new List<string> { Resource.Drawable.p1.ToString(), 
                                                                        Resource.Drawable.p1.ToString(), 
                                                                        Resource.Drawable.p1.ToString(), 
                                                                        Resource.Drawable.p1.ToString() }, "#ffffff", 0));
                infiniteListView.SelectedIndexChanged += OnSelectedIndexChanged;
            }

            if (e.OldElement != null)
            {
                infiniteListView.SelectedIndexChanged -= OnSelectedIndexChanged;
            }

            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == "LocalImages")
            {
                if (Element.LocalImages != null &&
                   Element.LocalImages.Count > 0 && IsDifferentAdapter(infiniteListView.Adapter, Element.LocalImages))
                {
                    infiniteListView.SetAdapter(new ImageAdapter(Element.LocalImages, "#ffffff", 0));
                }
            }
            else if (e.PropertyName == "SelectedIndex" || e.PropertyName == "SelectedItem" || e.PropertyName == "Height")
            {
                // This is deferred to the main thread. Setting both SelectedIndex and
                // ScrollToIndex makes the control select the item and scroll to it.
                Device.BeginInvokeOnMainThread(() =>
                {
                    Control.SelectedIndex = Element.SelectedIndex;
                    infiniteListView.ScrollToIndex = Element.SelectedIndex;
                });
            }
        }

        /// <summary>
        /// The native control reports a new selection here, and it is stored on the element.
        /// </summary>
        private void OnSelectedIndexChanged(object sender, int selectedIndex)
        {
            Element.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Returns true when there is no adapter, when the counts differ, or when any item differs
        /// by position. For example, with 4 current images, the same 4 give false and the adapter
        /// is kept, while a list of 5 gives true.
        /// </summary>
        private bool IsDifferentAdapter(Android.Widget.IListAdapter adapter, List<string> newImages)
        {
            if (adapter == null)
                return true;

            // The adapter read back from the control is cast to
            // InfiniteListView.InfiniteListAdapter; any other type throws InvalidCastException.
            var listViewAdapter = (InfiniteListView.InfiniteListAdapter)adapter;
            if (listViewAdapter.RealCount() != newImages.Count)
                return true;

            for (int i = 0; i < listViewAdapter.RealCount(); i++)
            {
                if (listViewAdapter[i] != newImages[i])
                    return true;
            }

            return false;
        }
    }
}
