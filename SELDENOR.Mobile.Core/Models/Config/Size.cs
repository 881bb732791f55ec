/*
 * Width and height as unsigned integers, so neither can be negative.
 */
namespace SELDENOR.Mobile.Core.Models.Config
{
    public class Size
    {
        public uint Width { get; set; }

        public uint Height { get; set; }
    }
}
