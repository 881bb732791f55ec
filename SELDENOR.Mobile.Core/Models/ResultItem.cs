/*
 * Pairs an Answer with its Result so both can be shown together.
 */
using SELDENOR.Mobile.Core.Models.SignalR;

namespace SELDENOR.Mobile.Core.Models
{
    public class ResultItem
    {
        public Answer Answer { get; set; }
        public Result Result { get; set; }
    }
}
