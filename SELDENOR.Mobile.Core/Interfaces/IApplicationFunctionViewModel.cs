using SELDENOR.Mobile.Core.Models.Gallery;
using SELDENOR.Mobile.Core.ViewModels;

namespace SELDENOR.Mobile.Core.Interfaces
{
    /// <summary>
    /// A view model opened for one function of a show.
    /// </summary>
    public interface IApplicationFunctionViewModel
    {
        ProgramViewModel ProgramViewModel { get; }
        ApplicationFunction ApplicationFunction { get; }
    }
}
