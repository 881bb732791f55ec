/*
 * Message carrying only the frame type of received content; the type is fixed by the constructor
 * and cannot be changed afterwards.
 */
using SELDENOR.Mobile.Core.Models.SignalR;

namespace SELDENOR.Mobile.Core.Models
{
    public class ContentReceivedMessage
    {
        public ContentReceivedMessage(FrameType frameType)
        {
            this.FrameType = frameType;
        }

        public FrameType FrameType { get; private set; }
    }
}
