using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Views.Animations;
using Android.Graphics;
using Android.Icu.Util;
using System.Collections.Generic;
using Xamarin.Forms.Platform.Android;

namespace SELDENOR.Mobile.Vote.Droid.Controls
{
    public partial class ImageAdapter : BaseAdapter<string>
    {
        private List<string> images;
        private string color;
        private int width;

        /// <summary>
        /// The list is kept by reference, so later changes by the caller show through Count and the
        /// indexer.
        /// </summary>
        public ImageAdapter(List<string> cellImages, string hexColor = null, int borderWidth = 0)
        {
            images = cellImages;
            color = hexColor;
            width = borderWidth;
        }

        public override string this[int position]
        {
            // Throws ArgumentOutOfRangeException for a position outside the list.
            get { return images[position]; }
        }

        public override int Count
        {
            get { return images.Count; }
        }

        public override long GetItemId(int position)
        {
            // Ids are the positions themselves, so an item's id changes if the list is reordered.
            return position;
        }

        public override int GetItemViewType(int position)
        {
            return base.GetItemViewType(position);
        }
    }
}
