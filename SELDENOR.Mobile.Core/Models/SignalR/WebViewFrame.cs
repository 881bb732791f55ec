using System;
using Newtonsoft.Json;

namespace SELDENOR.Mobile.Core.Models.SignalR
{
    /// <summary>
    /// Frame telling the client to open a web view.
    /// </summary>
    public class WebViewFrame : Frame
    {
        [JsonIgnore]
        public override FrameType FrameType { get { return SignalR.FrameType.WebView; } }
        [JsonProperty("d")]
        public WebViewFrameData Data { get; set; }
    }

    public class WebViewFrameData
    {
        [JsonProperty("u")]
        public string URL { get; set; }
        [JsonProperty("n")]
        public bool NavigationEnabled { get; set; }
        /// <summary>
        /// The raw code of WebViewType, read from and written to JSON; frames without it keep the
        /// default Standard type.
        /// </summary>
        [JsonProperty("t")]
        public int Type { get { return (int)WebViewType; } set { WebViewType = (WebViewType)value; } }
        [JsonIgnore]
        public WebViewType WebViewType { get; set; }

        /// <summary>
        /// Defaults to a standard web view with navigation turned off.
        /// </summary>
        public WebViewFrameData()
        {
            WebViewType = WebViewType.Standard;
            NavigationEnabled = false;
        }
    }
}
