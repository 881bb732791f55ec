/*
 * Describes the app's visual design as nested objects read from JSON by the camelCase keys in
 * their JsonProperty attributes. DesignConfig groups one section per screen area, and each section
 * holds color strings and image URLs. ItemDesign extends BlockDesign with a description color, and
 * ListDesign uses it for both normal and selected items. ProgressDesign and VoteDesign substitute
 * fixed colors for any color that was never set or was set to null.
 */
using System;
using Newtonsoft.Json;

namespace SELDENOR.Mobile.Core.Models.Config
{
	public class DesignConfig
	{
	    [JsonProperty("appDesign")]
	    public AppDesign AppDesign { get; set; }

        [JsonProperty("galleryDesign")]
	    public BlockDesign GalleryDesign { get; set; }

	    [JsonProperty("functionDesign")]
	    public BlockDesign FunctionDesign { get; set; }

	    [JsonProperty("listDesign")]
	    public ListDesign ListDesign { get; set; }

	    [JsonProperty("secondScreenPersonNameDesign")]
	    public BlockDesign SecondScreenPersonNameDesign { get; set; }

	    [JsonProperty("voteDesign")]
	    public VoteDesign VoteDesign { get; set; }

	    [JsonProperty("audioDesign")]
	    public AudioDesign AudioDesign { get; set; }

	    /// <summary>
	    /// Still read from the top-level "progressDesign" key; AppDesign reads its own
	    /// ProgressDesign from a key of the same name inside "appDesign".
	    /// </summary>
	    [Obsolete("Moved to Result class AdditionalData property.")]
	    [JsonProperty("progressDesign")]
	    public ProgressDesign ProgressDesign { get; set; }

	    [JsonProperty("cardDesign")]
	    public ItemDesign CardDesign { get; set; }

	    [JsonProperty("scoreDesign")]
	    public ScoreDesign ScoreDesign { get; set; }

	    /// <summary>
	    /// These two have no JsonProperty attribute, so Newtonsoft matches them by their property
	    /// names instead of the camelCase keys above.
	    /// </summary>
	    public DateTime DesignModifiedAt { get; set; }
		public string JsonString { get; set; }
	}

    public class AppDesign
    {
	    [JsonProperty("accentColor")]
        public string AccentColor { get; set; }

		[JsonProperty("textColor")]
        public string TextColor { get; set; }

		[JsonProperty("backgroundUrl")]
        public string BackgroundUrl { get; set; }

		[JsonProperty("appRatingImageUrl")]
        public string AppRatingImageUrl { get; set; }

		[JsonProperty("progressDesign")]
        public ProgressDesign ProgressDesign { get; set; }
    }

    public class BlockDesign
    {
	    [JsonProperty("textColor")]
        public string TextColor { get; set; }

		[JsonProperty("backgroundColor")]
        public string BackgroundColor { get; set; }

		[JsonProperty("borderColor")]
        public string BorderColor { get; set; }
    }

    public class ItemDesign : BlockDesign
    {
	    [JsonProperty("descriptionColor")]
        public string DescriptionColor { get; set; }
    }

    public class ListDesign
    {
	    [JsonProperty("itemDesign")]
        public ItemDesign ItemDesign { get; set; }

		[JsonProperty("selectedItemDesign")]
        public ItemDesign SelectedItemDesign { get; set; }
    }

    public class ProgressDesign
    {
        private string _backgroundColor;
        private string _progressColor;

		[JsonProperty("backgroundColor")]
        public string BackgroundColor
        {
            get
            {
                // The ??= pattern stores the default in the field on first read, so later reads
                // return that stored value, and setting null brings the default back on the next
                // read.
                return _backgroundColor ?? (_backgroundColor = "#AAAAAA");
            }
            set { _backgroundColor = value; }
        }

		[JsonProperty("progressColor")]
        public string ProgressColor
        {
            get
            {
                return _progressColor ?? (_progressColor = "#42a5f5");
            }
            set { _progressColor = value; }
        }
    }

    public class VoteDesign
    {
        private string _yesNoTextBackgroundColor;

		[JsonProperty("selectedAnswerImageURL")]
        public string SelectedAnswerImageURL { get; set; }
		/// <summary>
		/// Deserialization matches this key exactly as written, not the property name.
		/// </summary>
		[JsonProperty("scrollAsnwerSeparatorImageURL")]
        public string ScrollAnswerSeparatorImageURL { get; set; }
		[JsonProperty("yesnoTextBackgroundColor")]
        public string YesNoTextBackgroundColor
        {
            get
            {
                return _yesNoTextBackgroundColor ?? (_yesNoTextBackgroundColor = "#ddffffff");
            }
            set { _yesNoTextBackgroundColor = value; }
        }
    }
}
