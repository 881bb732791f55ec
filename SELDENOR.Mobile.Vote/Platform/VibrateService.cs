using SELDENOR.Mobile.Core.Interfaces;
using Xamarin.Essentials;

namespace SELDENOR.Mobile.Vote.Platform
{
    /// <summary>
    /// Vibrate service.
    /// </summary>
    public class VibrateService : IVibrateService
    {
        /// <summary>
        /// Vibrate for the specified duration.
        /// </summary>
        /// <param name="duration">Duration.</param>
        public void Vibrate(int duration)
        {
            // Duration is in milliseconds. Xamarin.Essentials raises FeatureNotSupportedException
            // on devices without vibration.
            Xamarin.Essentials.Vibration.Vibrate(duration);
        }
    }
}
