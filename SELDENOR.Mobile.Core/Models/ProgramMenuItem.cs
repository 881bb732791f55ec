/*
 * Display data for one program menu entry: title, description, image URL and an active flag.
 */
namespace SELDENOR.Mobile.Core.Models
{
    public class ProgramMenuItem
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public bool IsActive { get; set; }
    }
}
