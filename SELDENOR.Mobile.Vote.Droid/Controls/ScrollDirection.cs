using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace SELDENOR.Mobile.Vote.Droid.Controls
{
    /// <summary>
    /// Direction the picker list is judged to be moving, as worked out by GetScrollDirection.
    /// </summary>
    public enum ScrollDirection
    {
        /// <summary>
        /// The fling stays.
        /// </summary>
        Stays,
        /// <summary>
        /// The fling up.
        /// </summary>
        Up,
        /// <summary>
        /// The fling down.
        /// </summary>
        Down
    }
}
