using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Controls
{
    /// <summary>
    /// A progress bar with a colour for its empty part.
    /// </summary>
    public class ProgressBar : Xamarin.Forms.ProgressBar
    {
        public static readonly BindableProperty ProgressBackgroundColorProperty = BindableProperty.Create(nameof(ProgressBackgroundColor), typeof(Color), typeof(ProgressBar), Color.Default);

        public Color ProgressBackgroundColor
        {
            get { return (Color)GetValue(ProgressBackgroundColorProperty); }
            set { SetValue(ProgressBackgroundColorProperty, value); }
        }
    }
}
