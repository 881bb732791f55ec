/*
 * Opens the page for one function of a show, given either an "appId/function" string or an app id
 * with a numeric function id. The string overload splits the target and makes sure the
 * ProgramViewModel has an App and a loaded gallery config. It then finds the function by id or
 * name and passes its ApplicationFunctionId to the numeric overload. The numeric overload loads
 * the config only when none is present and skips functions that are missing or disabled. It then
 * resolves services from the global ServiceLocator and builds the view model that fits the
 * function kind. Neither overload checks programViewModel for null.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Views;
using SELDENOR.Mobile.Core.Interfaces;
using SELDENOR.Mobile.Core.Models.Gallery;
using SELDENOR.Mobile.Core.Models.NavigationParameters;
using SELDENOR.Mobile.Core.ViewModels;

namespace SELDENOR.Mobile.Core.Extensions
{
    /// <summary>
    /// Opens the page of a show's function with the view model it needs.
    /// </summary>
    public static class NavigationExtensions
    {
        /// <summary>
        /// The target is "appId/function", the function given by its ApplicationFunctionId or its
        /// FunctionID (for example "show1/3" or "show1/POLL"). Other targets open nothing.
        /// </summary>
        public static async Task NavigateAsync(this INavigationService navigation, ProgramViewModel programViewModel, string target)
        {
            // RemoveEmptyEntries turns both "show1//3" and "/show1/3/" into the two parts "show1"
            // and "3". A null target, or any other number of parts, returns without navigating.
            var parts = target?.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts == null || parts.Length != 2) { return; }

            // An App that is already set is kept, even when its AppID differs from parts[0]; only
            // a missing App is created from the target.
            programViewModel.App = programViewModel.App ?? new MobileApplication { AppID = parts[0] };
            if (programViewModel.ProgramGalleryConfig == null)
            {
                // A loaded show keeps its audio functions; loading again would replace them.
                await programViewModel.LoadConfigAsync(parts[0]);
            }

            // Each function is tested against both the numeric id as text and the FunctionID name,
            // ignoring case. The first function in config order that matches either test wins.
            var function = programViewModel.ProgramGalleryConfig?.Functions?.FirstOrDefault(f =>
                f.ApplicationFunctionId.ToString() == parts[1] || string.Equals(f.FunctionID, parts[1], StringComparison.OrdinalIgnoreCase));
            if (function != null)
            {
                // The config is non-null at this point, so the numeric overload repeats only the
                // lookup and does not load again.
                await navigation.NavigateAsync(programViewModel, parts[0], function.ApplicationFunctionId);
            }
        }

        /// <summary>
        /// Unlike the string overload, this overload never sets programViewModel.App before it
        /// calls LoadConfigAsync.
        /// </summary>
        public static async Task NavigateAsync(this INavigationService navigation, ProgramViewModel programViewModel, string appId, uint appFunctionId)
        {
            if (programViewModel.ProgramGalleryConfig == null)
            {
                await programViewModel.LoadConfigAsync(appId);
            }

            var function = programViewModel.ProgramGalleryConfig?.Functions?.FirstOrDefault(f => f.ApplicationFunctionId == appFunctionId);
            // A function that is absent, or whose IsEnabled is false, opens no page and raises no
            // error.
            if (function == null || !function.IsEnabled) { return; }

            // Services are resolved on every call. IDispatcher, IRatingService, IVibrateService
            // and INativeNavigationService are fetched only inside the cases that use them.
            var locator = ServiceLocator.Current;
            var dataService = locator.GetInstance<IDataService>();
            var settings = locator.GetInstance<IApplicationSettings>();

            // Kinds with no case here, such as UNKNOWN and AUDIO, fall through and navigate
            // nowhere.
            switch (function.Function)
            {
                case AppFunctionId.COMMENT:
                    navigation.NavigateTo("CommentPage", new CommentViewModel(programViewModel, function, dataService));
                    break;
                case AppFunctionId.POLL:
                    navigation.NavigateTo("PollPage", new PollViewModel(programViewModel, function, dataService, settings,
                        locator.GetInstance<IDispatcher>(), locator.GetInstance<IRatingService>()));
                    break;
                case AppFunctionId.SECONDSCREEN:
                    navigation.NavigateTo("SecondScreenPage", new SecondScreenViewModel(programViewModel, function, dataService, settings,
                        locator.GetInstance<IDispatcher>(), locator.GetInstance<IVibrateService>(), locator.GetInstance<IRatingService>()));
                    break;
                case AppFunctionId.HIERARCHICAL:
                    // The view model receives function.Data and function.Title as separate
                    // arguments, alongside the function object itself.
                    navigation.NavigateTo("HierarchicalItemsPage", new HierarchicalItemsViewModel(function.Data, dataService, programViewModel,
                        locator.GetInstance<INativeNavigationService>(), function, function.Title));
                    break;
                case AppFunctionId.STANDALONEQUIZ:
                    navigation.NavigateTo("StandaloneQuizGamePage", new StandaloneQuizGameViewModel(programViewModel, function, dataService, settings));
                    break;
                case AppFunctionId.WEBVIEW:
                    // WebViewPage receives a plain parameter object rather than a view model; its
                    // Source is taken from function.Data.
                    navigation.NavigateTo("WebViewPage", new WebViewPageParameter { Source = function.Data, Title = function.Title, ProgramViewModel = programViewModel });
                    break;
            }
        }
    }
}
