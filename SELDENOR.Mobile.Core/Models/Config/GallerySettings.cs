/*
 * Settings pair: a gallery URL and an integer OperationBehaviour value.
 */
namespace SELDENOR.Mobile.Core.Models.Config
{
    public class GallerySettings
    {
        public string GalleryUrl { get; set; }

        public int OperationBehaviour { get; set; }
    }
}
