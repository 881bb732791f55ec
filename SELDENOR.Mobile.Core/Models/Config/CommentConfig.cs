/*
 * Holds a comment entry's identifier, title and description as plain settable properties.
 */
using Newtonsoft.Json;

namespace SELDENOR.Mobile.Core.Models.Config
{
    public class CommentConfig
    {
        public string CommentID { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
