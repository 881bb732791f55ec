using System.Linq;

namespace SELDENOR.Mobile.Core.Models
{
    /// <summary>
    /// Generic list row; Id is object, so its type depends on the list it is used in.
    /// </summary>
    public class ListItem
    {
        public object Id { get; set; }
        public string IconSource { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Key reference into the resource dictionary from which we'll pickup the brush/color to use for the background of this list item
        /// </summary>
        public string BackgroundColorKey { get; set; }
    }
}
