using System.Xml.Serialization;
using System.IO;

namespace SELDENOR.Mobile.Core.Models.Config
{
    /// <summary>
    /// XML mapping for a creative element; ClickThrough is exposed as SelectionUrl.
    /// </summary>
    [XmlRoot("creative")]
    public class GemiusConfig
    {
        private string _creativeUrl;

        [XmlElement("creativeURL")]
        public string CreativeUrl
        {
            // Removes the last underscore segment from the file name and keeps the rest of the
            // URL. Example: ".../ad_300x250.png" becomes ".../ad.png"; a name with no underscore
            // is kept.
            get
            {
                string resultPath = null;
                if (_creativeUrl != null)
                {
                    var fileName = Path.GetFileNameWithoutExtension(_creativeUrl);
                    var underscorePos = fileName.LastIndexOf('_');
                    var nameWithoutSize = underscorePos < 0 ? fileName : fileName.Substring(0, underscorePos);

                    // Replace changes every occurrence of the file name in the URL, including any
                    // match in the directory part.
                    resultPath = _creativeUrl.Replace(fileName, nameWithoutSize);
                }
                return resultPath;
            }
            set
            {
                _creativeUrl = value;
            }
        }
        
        [XmlElement("Impression")]
        public string Impression { get; set; }

        [XmlElement("ClickThrough")]
        public string SelectionUrl { get; set; }
    }
}
