/*
 * Presents a list of image strings to an Android list as adapter items, and uses each item's
 * position as its id. It also keeps an optional hex colour and border width, which default to none
 * and 0.
 */
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace SELDENOR.Mobile.Vote.Droid.Controls
{
    public partial class ImageAdapter : BaseAdapter<string>
    {
        List<string> images;
        private string color;
        private int width = 0;

        public ImageAdapter(List<string> cellImages, string hexColor = null, int borderWidth = 0) 
        {
            images = cellImages;
            color = hexColor;
            width = borderWidth;
        }

        public override string this[int position]
        {
            get { return images[position]; }
        }

        public override int Count
        {
            get { return images.Count; }
        }

        public override long GetItemId(int position)
        {
            // Ids are positions, so an item's id changes if the list is reordered or an item is
            // inserted before it.
            return position;
        }

        public override int GetItemViewType(int position)
        {
            return base.GetItemViewType(position);
        }
    }
}
