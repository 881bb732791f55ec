using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using ImageCircle.Forms.Plugin.Abstractions;
using SELDENOR.Mobile.Vote.Services;
using SELDENOR.Mobile.Vote.Models;
using SELDENOR.Mobile.Core.Homepage.Services;
using SELDENOR.Mobile.Core.Homepage.Models;

namespace SELDENOR.Mobile.Vote.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuizControl : ContentView
    {

    }
}
