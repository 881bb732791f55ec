using System.Threading.Tasks;
using SELDENOR.Mobile.Core.Interfaces;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Platform
{
    /// <summary>
    /// Dialog service.
    /// </summary>
    public class DialogService : IDialogService
    {
        /// <summary>
        /// Displayes the alert.
        /// </summary>
        /// <returns>The alert.</returns>
        /// <param name="title">Title.</param>
        /// <param name="message">Message.</param>
        /// <param name="cancel">Cancel.</param>
        public Task DisplayAlert(string title, string message, string cancel)
        {
            // If there is no MainPage yet, this returns null rather than a Task. A caller that
            // awaits the result must check for null first.
            return Application.Current.MainPage?.DisplayAlert(title, message, cancel);
        }
    }
}
