/*
 * Maps page types to fixed name strings through a static lookup table, and supplies the
 * back-button title text for the current platform.
 */
using System;
using System.Collections.Generic;
using SELDENOR.Mobile.Vote.Views;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Helpers
{
    public class AppStrings
    {
        /// <summary>
        /// Keyed by the page's type. Most names drop the "Page" suffix, but GalleryPage maps to
        /// "MainPage". A page without an entry here reads as "Unknown".
        /// </summary>
        static readonly Dictionary<Type, string> dictionary = new Dictionary<Type, string>
        {
            { typeof(AboutPage), "About" },
            { typeof(CommentPage), "Comment" },
            { typeof(FirstScreenPage), "FirstScreen" },
            { typeof(GalleryDetailsPage), "GalleryDetails" },
            { typeof(GalleryPage), "MainPage" },
            { typeof(InterstitialPage), "Interstitial" },
            { typeof(LoginPage), "Login" },
            { typeof(PollPage), "Poll" },
            { typeof(PushSettingsPage), "PushSettings" },
            { typeof(SecondScreenPage), "SecondScreen" },
            { typeof(SettingsPage), "Settings" },
            { typeof(WebViewPage), "WebView" },
            { typeof(UpdatePage), "Update" },
            { typeof(HierarchicalItemsPage), "HierarchicalItems" },
            { typeof(RatingPage), "Rating" },
            { typeof(StandaloneQuizGamePage), "StandaloneQuizGame" }
        };

        public static string GetString<T>()
        {
            var t = typeof(T);
            // The type parameter only selects the key and no instance is created, so
            // GetString<LoginPage>() returns "Login" and any unlisted type returns "Unknown".
            if (!dictionary.ContainsKey(t))
            {
                return "Unknown";
            }

            return dictionary[t];
        }

        public static string GetBackButtonText()
        {
            // Platforms other than iOS get the empty string.
            var backButton = string.Empty;

            if (Device.RuntimePlatform == Device.iOS)
            {
                // By setting a single empty space as the back button text
                // the back button will not show any text, but will still display the arrow
                backButton = " ";
            }

            return backButton;
        }
    }
}
