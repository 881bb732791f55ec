/*
 * A message carrying a single enabled flag for idle detection mode.
 */
namespace SELDENOR.Mobile.Core.Models.Messages
{
    public class IdleDetectionModeChangedMessage
    {
        public bool IsEnabled { get; set; }
    }
}
