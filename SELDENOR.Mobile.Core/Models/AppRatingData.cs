/*
 * Holds the four unsigned scores of a rating form plus a free-text rating string.
 */
namespace SELDENOR.Mobile.Core.Models
{
    public class AppRatingData
    {
        public uint Design { get; set; }
        public uint Content { get; set; }
        public uint Stability { get; set; }
        public uint Functions { get; set; }
        public string Rating { get; set; }
    }
}
