/*
 * A message carrying a dispatch period that is fixed at construction, because its setter is
 * private.
 */
namespace SELDENOR.Mobile.Core.Models.Messages
{
    public class SettingsLoadedMessage
    {
        public SettingsLoadedMessage(int dispatchPeriod)
        {
            DispatchPeriod = dispatchPeriod;
        }

        public int DispatchPeriod { get; private set; }
    }
}
