using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Controls
{
    /// <summary>
    /// An image that runs ClickCommand when it is pressed; the head's renderer reports the touch
    /// through SendClick and SendClicked (once per press).
    /// </summary>
    public class ClickableImage : Image
    {
        public static readonly BindableProperty ClickCommandProperty = BindableProperty.Create(nameof(ClickCommand), typeof(ICommand), typeof(ClickableImage));

        public event EventHandler Clicked;

        public ICommand ClickCommand
        {
            get { return (ICommand)GetValue(ClickCommandProperty); }
            set { SetValue(ClickCommandProperty, value); }
        }

        public void SendClick()
        {
            if (IsEnabled && ClickCommand != null && ClickCommand.CanExecute(null))
                ClickCommand.Execute(null);
        }

        public void SendClicked()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
        }
    }
}
