/*
 * Adds two bindable flags to a ViewCell so templates and the owning list can style or gate a cell
 * by them; IsSelected starts false.
 */
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Controls
{
    /// <summary>
    /// A list cell that knows whether its item is selected; the owning list sets IsSelected.
    /// </summary>
    public class SelectableListViewCell : ViewCell
    {
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(SelectableListViewCell), false);
        /// <summary>
        /// Defaults to true, so selection is allowed unless a template or binding turns it off.
        /// </summary>
        public static readonly BindableProperty IsCellSelectionEnabledProperty = BindableProperty.Create(nameof(IsCellSelectionEnabled), typeof(bool), typeof(SelectableListViewCell), true);

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public bool IsCellSelectionEnabled
        {
            get { return (bool)GetValue(IsCellSelectionEnabledProperty); }
            set { SetValue(IsCellSelectionEnabledProperty, value); }
        }
    }
}
