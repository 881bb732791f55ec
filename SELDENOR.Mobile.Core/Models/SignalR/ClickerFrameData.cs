/*
 * Clicker payload: ID, picture, waiting text, report threshold and goal under one-letter JSON
 * keys, with the status kept as a raw integer.
 */
using Newtonsoft.Json;

namespace SELDENOR.Mobile.Core.Models.SignalR
{
    public class ClickerFrameData
    {
        [Newtonsoft.Json.JsonProperty("c")]
        public uint ClickerID { get; set; }
        [Newtonsoft.Json.JsonProperty("p")]
        public string PictureURL { get; set; }
        [Newtonsoft.Json.JsonProperty("s")]
        public int Status { get; set; }
        [JsonIgnore]
        public ClickerStatus ClickerStatus
        {
            get
            {
                // The wire integer "s" is cast to ClickerStatus here and back in the setter, so
                // both views share one stored value.
                return (ClickerStatus)this.Status;
            }
            set
            {
                this.Status = (int)value;
            }
            
        }
        [Newtonsoft.Json.JsonProperty("w")]
        public string WaitingText { get; set; }
        [Newtonsoft.Json.JsonProperty("t")]
        public int ReportThreshold { get; set; }
        [Newtonsoft.Json.JsonProperty("g")]
        public int Goal { get; set; }

        [JsonIgnore]
        public bool IsClickerEnabled { get { return this.ClickerStatus == ClickerStatus.ClickerAlarm || this.ClickerStatus == ClickerStatus.ClickerOpen; } }
    }
}
