/*
 * Carries a list of local image names and a selected position as bindable properties for a
 * renderer; SelectedIndex starts at 0 and binds two-way by default.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Controls
{
    /// <summary>
    /// An endlessly scrolling column of local images; the Android head draws it.
    /// </summary>
    public class InfiniteScrollView : View
    {
        /// <summary>
        /// Only assigning another list raises a change; adding to the same list does not.
        /// </summary>
        public static readonly BindableProperty LocalImagesProperty = BindableProperty.Create(nameof(LocalImages), typeof(List<string>), typeof(InfiniteScrollView));
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(InfiniteScrollView), 0, BindingMode.TwoWay);

        public List<string> LocalImages { get => (List<string>)GetValue(LocalImagesProperty); set => SetValue(LocalImagesProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }
    }
}
