/*
 * Declares one call that vibrates the device for a given number of milliseconds.
 */
namespace SELDENOR.Mobile.Core.Interfaces
{
    public interface IVibrateService
    {
        void Vibrate(int milliseconds);
    }
}
