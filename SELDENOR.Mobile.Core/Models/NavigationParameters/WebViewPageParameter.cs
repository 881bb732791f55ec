/*
 * Bundles a source string, a title and a ProgramViewModel into one parameter object.
 */
using SELDENOR.Mobile.Core.ViewModels;

namespace SELDENOR.Mobile.Core.Models.NavigationParameters
{
    public class WebViewPageParameter
    {
        public string Source { get; set; }
        public string Title { get; set; }
        public ProgramViewModel ProgramViewModel { get; set; }
    }
}
