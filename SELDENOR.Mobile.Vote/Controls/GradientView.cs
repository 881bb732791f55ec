/*
 * Holds the two end colours of a vertical gradient as bindable properties, so bindings and styles
 * can set them and a renderer can follow their changes. Both default to Transparent, which leaves
 * the view see-through until they are set.
 */
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Controls
{
    /// <summary>
    /// A view filled with a vertical gradient; the Android head draws it.
    /// </summary>
    public class GradientView : ContentView
    {
        public static readonly BindableProperty GradientStartColorProperty = BindableProperty.Create(nameof(GradientStartColor), typeof(Color), typeof(GradientView), Color.Transparent);
        public static readonly BindableProperty GradientEndColorProperty = BindableProperty.Create(nameof(GradientEndColor), typeof(Color), typeof(GradientView), Color.Transparent);

        public Color GradientStartColor { get => (Color)GetValue(GradientStartColorProperty); set => SetValue(GradientStartColorProperty, value); }
        public Color GradientEndColor { get => (Color)GetValue(GradientEndColorProperty); set => SetValue(GradientEndColorProperty, value); }
    }
}
