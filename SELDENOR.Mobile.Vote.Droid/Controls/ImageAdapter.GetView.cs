using Android.Graphics;
using Android.Views;
using Android.Widget;

namespace SELDENOR.Mobile.Vote.Droid.Controls
{
    public partial class ImageAdapter
    {
        /// <summary>
        /// An item is either a drawable id written as text or the path of a local image file; the
        /// image gets a border when a colour is given.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var imageView = convertView as ImageView ?? new ImageView(parent.Context);
            if (int.TryParse(images[position], out int resourceId))
            {
                imageView.SetImageResource(resourceId);
            }
            else
            {
                imageView.SetImageBitmap(BitmapFactory.DecodeFile(images[position]));
            }
            if (!string.IsNullOrEmpty(color))
            {
                imageView.Background = new Border(Color.ParseColor(color), width);
            }
            return imageView;
        }
    }
}
