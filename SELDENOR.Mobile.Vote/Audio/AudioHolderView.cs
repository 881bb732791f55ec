using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Audio
{
    /// <summary>
    /// An invisible place holder on the show page for the platform's audio player view.
    /// </summary>
    public class AudioHolderView : ContentView
    {
    }
}
