/*
 * Models a gallery's configuration: GalleryConfig holds gallery elements, linked applications and
 * app functions, and filters the enabled functions on demand. ApplicationFunction and
 * GalleryElement derive from MvvmLight's ObservableObject, so properties set through Set raise
 * change notifications for bound views. Type strings become enums on every read:
 * ApplicationFunction falls back to UNKNOWN, while GalleryElement throws on an unrecognized type.
 * Assigning a GemiusConfig to an element overwrites the element's thumbnail and source URLs from
 * that config.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELDENOR.Mobile.Core.Models.Config;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using System.ComponentModel;
using SELDENOR.Mobile.Core.ViewModels;

namespace SELDENOR.Mobile.Core.Models.Gallery
{
    public class ApplicationFunction : ObservableObject
    {
        public string FunctionID { get; set; }

        public uint ApplicationFunctionId { get; set; }

        public string Title { get; set; }

        public string IconUrl { get; set; }

        public bool IsEnabled { get; set; }

        public string Data { get; set; }

        private AudioFunction _audioFunction;

        /// <summary>
        /// Unlike the auto-properties above, AudioFunction and AudioDesign notify through Set, and
        /// only when the new value differs from the stored one.
        /// </summary>
        public AudioFunction AudioFunction
        {
            get { return _audioFunction; }
            set { Set(ref _audioFunction, value); }
        }

        private AudioDesign _audioDesign;

        public AudioDesign AudioDesign
        {
            get { return _audioDesign; }
            set { Set(ref _audioDesign, value); }
        }

        public bool IsAudioFunction => Function == AppFunctionId.AUDIO;

        public AppFunctionId Function
        {
            get
            {
                AppFunctionId functionType;
                // FunctionID is uppercased first, so "audio" and "Audio" both parse to AUDIO;
                // ToUpper on a null FunctionID throws before the fallback is reached.
                if (Enum.TryParse(FunctionID.ToUpper(), out functionType))
                {
                    return functionType;
                }

                return AppFunctionId.UNKNOWN;
            }
        }
    }

    public class GalleryConfig
    {
        public List<GalleryElement> GalleryItems { get; set; }
        public List<MobileApplication> Applications { get; set; }
        public ObservableCollection<ApplicationFunction> Functions { get; set; }

        /// <summary>
        /// Builds a new list on each read; it is null when Functions is null and empty when no
        /// function is enabled.
        /// </summary>
        public List<ApplicationFunction> EnabledFunctions => Functions?.Where(o => o.IsEnabled).ToList();
    }

    public class GalleryElement : ObservableObject
    {
        string _thumbnailUrl;

        public string ThumbnailUrl { get { return _thumbnailUrl; } set { Set(() => ThumbnailUrl, ref _thumbnailUrl, value); } }
        public string Text { get; set; }
        public string Type { get; set; }
        public string SourceUrl { get; set; }
        public ElementType ElementType
        {
            get
            {
                // Parses case-insensitively on every read; a null Type throws
                // ArgumentNullException and an unmatched one throws ArgumentException.
                return (ElementType)Enum.Parse(typeof(ElementType), Type, true);
            }
        }
        /// <summary>
        /// Each URL view returns SourceUrl only for its own element type and null otherwise; both
        /// reparse Type, so an unrecognized type throws here too.
        /// </summary>
        [JsonIgnore]
        public string ImageUrl { get { return ElementType == ElementType.image ? SourceUrl : null; } }



	    [JsonIgnore]
	    public string WebViewUrl => ElementType == ElementType.webview ? SourceUrl : null;

	    public string AdvertisementCodeMobile { get; set; }
        public string AdvertisementCodeTablet { get; set; }

        /// <summary>
        /// The setter notifies for GemiusConfig and then copies CreativeUrl into ThumbnailUrl,
        /// which notifies again. It also copies SelectionUrl into SourceUrl, which does not notify.
        /// Assigning null leaves both URLs unchanged.
        /// </summary>
        GemiusConfig _gemiusConfig;
        [JsonIgnore]
        public GemiusConfig GemiusConfig { get { return _gemiusConfig; } set { Set(()=>GemiusConfig, ref _gemiusConfig, value); if (_gemiusConfig != null) { ThumbnailUrl = _gemiusConfig.CreativeUrl; SourceUrl = _gemiusConfig.SelectionUrl; } } }
        public bool RandomPosition { get; set; }
    }

    public class MobileApplication
    {
        public string ThumbnailUrl { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string AppID { get; set; }
        public bool IsEnabled { get; set; }
        public bool IsPushEnabled { get; set; }
        public string ItemBGColor { get; set; }
    }
}
