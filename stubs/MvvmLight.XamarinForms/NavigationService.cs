// Replacement of MvvmLight.XamarinForms NavigationService (not served): pages are configured by key
// (case-insensitive), built with Activator.CreateInstance(type[, parameter]) and pushed on the
// application's main NavigationPage; GoBack pops the top page and throws when only the root is left.
// CurrentPageKey is the key configured for the type of the page on top (pages popped by the back key count too).
using System;
using System.Collections.Generic;
using GalaSoft.MvvmLight.Views;
using Xamarin.Forms;

namespace MvvmLight.XamarinForms
{
    public class NavigationService : INavigationService
    {
        private readonly Dictionary<string, Type> _pages = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
        private Application _application;

        public string CurrentPageKey
        {
            get
            {
                var stack = (_application ?? Application.Current)?.MainPage?.Navigation.NavigationStack;
                var top = stack != null && stack.Count > 0 ? stack[stack.Count - 1] : null;
                lock (_pages)
                {
                    foreach (var page in _pages)
                        if (top != null && page.Value == top.GetType()) return page.Key;
                }
                return null;
            }
        }

        public void Initialize(Application application)
        {
            _application = application;
        }

        public void Configure(string key, Type pageType)
        {
            lock (_pages) _pages[key] = pageType;
        }

        public void NavigateTo(string pageKey) => NavigateTo(pageKey, null);

        public void NavigateTo(string pageKey, object parameter)
        {
            Type pageType;
            lock (_pages)
            {
                if (!_pages.TryGetValue(pageKey, out pageType))
                    throw new ArgumentException($"No such page: {pageKey}. Did you forget to call NavigationService.Configure?", nameof(pageKey));
            }

            var page = (Page)(parameter == null ? Activator.CreateInstance(pageType) : Activator.CreateInstance(pageType, parameter));
            Navigation.PushAsync(page);
        }

        public void GoBack()
        {
            var navigation = Navigation;
            if (navigation.NavigationStack.Count < 2)
                throw new InvalidOperationException("There is no page to go back to.");
            navigation.PopAsync();
        }

        private INavigation Navigation
        {
            get
            {
                var mainPage = (_application ?? Application.Current)?.MainPage
                    ?? throw new InvalidOperationException("The application has no main page to navigate on.");
                return mainPage.Navigation;
            }
        }
    }
}
