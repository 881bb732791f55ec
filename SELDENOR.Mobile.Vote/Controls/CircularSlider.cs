/*
 * Declares a round slider whose only bindable member is Value, bound two-way by default so that
 * values written by the platform drawing code reach a bound view model. Every other setting is a
 * plain property with a fixed default, so changing it after the view is drawn raises no change
 * notice.
 */
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Controls
{
    /// <summary>
    /// A round slider; the Android head draws it and writes Value back while it is dragged.
    /// </summary>
    public class CircularSlider : View
    {
        /// <summary>
        /// TwoWay is the default mode, so a binding that names no Mode still carries values written
        /// back into its source.
        /// </summary>
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(double), typeof(CircularSlider), 0d, BindingMode.TwoWay);

        public double Value { get => (double)GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
        public double Minimum { get; set; }
        public double Maximum { get; set; } = 100;
        public double Increment { get; set; } = 100;
        public double Radius { get; set; } = 100;
        public double CircleThickness { get; set; } = 10;
        public double ThumbRadius { get; set; } = 15;
        public double FontSize { get; set; } = 20;
        public Color FillColor { get; set; } = Color.Transparent;
        public Color CircleColor { get; set; } = Color.Gray;
        public Color ThumbBackgroundColor { get; set; } = Color.White;
        public Color ThumbBorderColor { get; set; } = Color.Gray;
        public Color TextColor { get; set; } = Color.Black;
    }
}
