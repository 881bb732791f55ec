/*
 * Bundles a hierarchical element with a ProgramViewModel into a single parameter object.
 */
using SELDENOR.Mobile.Core.Models.Hierarchical;
using SELDENOR.Mobile.Core.ViewModels;

namespace SELDENOR.Mobile.Core.Models.NavigationParameters
{
    public class VideoDetailsPageParameter
    {
        public HierarchicalElement Item { get; set; }
        public ProgramViewModel ProgramViewModel { get; set; }
    }
}
