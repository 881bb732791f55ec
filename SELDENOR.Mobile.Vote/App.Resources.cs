/*
 * Fills the application-wide resource dictionary once, in a fixed order: color constants, value
 * converters, per-platform sizes and fonts, data templates (mostly built by factory methods of
 * this class), and keyed or implicit styles. Everything goes in by string key through Add, so XAML
 * or code that looks up a key needs the entry to be here first. A few entries are aliases that
 * read earlier entries back out, so the order of the Add calls matters.
 */
using SELDENOR.Mobile.Vote.Converters;

using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote
{
    public partial class App : Application
    {
        /// <summary>
        /// Each Add rejects a key that is already present, so running this twice on the same
        /// dictionary fails on the first repeated key.
        /// </summary>
        private void InitializeResources()
        {
            var resources = Resources;

            resources.Add("ApplicationBackgroundColor", Color.FromHex("#FFFFFF"));
            resources.Add("TitleTextColor", Color.FromHex("#000000"));
            resources.Add("WhiteTextColor", Color.FromHex("#FFFFFF"));
            resources.Add("RedTextColor", Color.FromHex("#E3001B"));
            resources.Add("SeparatorColor", Color.FromHex("#D7D7D7"));
            resources.Add("MainTextColor", Color.FromHex("#3D3B38"));
            // Eight-digit hex is read as alpha then RGB: 0x44 is 68 of 255, so this is white at
            // about 27% opacity, while the six-digit values are fully opaque.
            resources.Add("MainAppListItemButtonBackgroundColor", Color.FromHex("#44FFFFFF"));
            resources.Add("ItemsViewTextBackgroundColor", Color.FromHex("#DDFFFFFF"));
            // Alpha 0xCC (204 of 255) gives black at about 80% opacity, a dimming layer rather
            // than solid black.
            resources.Add("OverlayColor", Color.FromHex("#CC000000"));
            resources.Add("MainAccentColor", Color.FromHex("#E3001B"));
            resources.Add("AppleBackgroundColor", Color.FromHex("#DDFFFFFF"));
            resources.Add("FacebookBackgroundColor", Color.FromHex("#3B5998"));
            resources.Add("GoogleBackgroundColor", Color.FromHex("#DD4B39"));
            resources.Add("MicrosoftBackgroundColor", Color.FromHex("#0072C6"));
            resources.Add("TwitterBackgroundColor", Color.FromHex("#55ACEE"));

            resources.Add("BoolToOpacityConverter", new BoolToOpacityConverter());
            resources.Add("SecondTypeToDataTemplateConverter", new SecondTypeToDataTemplateConverter());
            resources.Add("UrlToVisibilityConverter", new UrlToVisibilityConverter());
            resources.Add("StringToImageSourceConverter", new StringToImageSourceConverter());
            resources.Add("UrlToDeviceIdiomSpecificUrlConverter", new UrlToDeviceIdiomSpecificUrlConverter());
            resources.Add("ElementTypeToVisibilityConverter", new ElementTypeToVisibilityConverter());
            resources.Add("StringToWebViewSourceConverter", new StringToWebViewSourceConverter());
            resources.Add("PercentToProgressConverter", new PercentToProgressConverter());
            resources.Add("StringToResourceConverter", new StringToResourceConverter());
            resources.Add("InverseBooleanConverter", new InverseBooleanConverter());
            resources.Add("StringToColorConverter", new StringToColorConverter());
            resources.Add("NullToVisibilityConverter", new NullToVisibilityConverter());
            resources.Add("QuizCreditToImageSourceConverter", new QuizCreditToImageSourceConverter());
            resources.Add("QuizCreditToStringConverter", new QuizCreditToStringConverter());

            // The OnPlatform object itself is stored here, not the resolved bool, so whatever
            // reads this key must turn it into the platform value.
            resources.Add("VisibleOnWinPhone", new OnPlatform<bool> { WinPhone = true, Android = false, iOS = false });
            // The cast resolves the OnPlatform to a plain double at startup, so the stored value
            // is already platform-specific, for example 50.0 on Android.
            resources.Add("PlatformSpecHeight", (double)new OnPlatform<double> { WinPhone = 70d, Android = 50d, iOS = 40d });
            resources.Add("ImageHeight", new OnPlatform<double> { WinPhone = 20d, Android = 10d, iOS = 10d });
            // GridLength built from a number is an absolute size, so 25 or 15 units, not a star
            // share.
            resources.Add("ImageGrid", new OnPlatform<GridLength>
            {
                WinPhone = new GridLength(25),
                Android = new GridLength(15),
                iOS = new GridLength(15)
            });
            // The two-argument Thickness is horizontal then vertical: on WinPhone that is 24 left
            // and right and 12 top and bottom.
            resources.Add("PagePadding", new OnPlatform<Thickness>
            {
                WinPhone = new Thickness(24d, 12d),
                Android = new Thickness(6d, 6d),
                iOS = new Thickness(6d, 6d)
            });
            // The negative right margin of -12 on WinPhone lets a list reach 12 units past its
            // container's right edge; other platforms keep zero.
            resources.Add("WPListViewMargin", new OnPlatform<Thickness>
            {
                WinPhone = new Thickness(0d, 0d, -12d, 0d),
                Android = new Thickness(0d),
                iOS = new Thickness(0d)
            });
            // Each platform needs its own font reference format, file#family or a bare name; the
            // cast stores only the current platform's string.
            resources.Add("RationaleFontFamily", (string)new OnPlatform<string>
            {
                WinPhone = "Assets/Fonts/Rationale-Regular.ttf#Rationale",
                Android = "Rationale-Regular.ttf#Rationale-Regular",
                iOS = "Rationale-Regular"
            });
            resources.Add("ClickerScoreFontSize", (double)new OnPlatform<double> { WinPhone = 48d, Android = 48d, iOS = 36d });

            resources.Add("HeaderContentTemplate", CreateApplicationIconTemplate());
            resources.Add("PageHeaderTemplate", CreatePageHeaderTemplate());
            resources.Add("HierarchicalPageHeaderTemplate", CreateHierarchicalPageHeaderTemplate());
            resources.Add("TitleContentTemplate", CreateUnderlinedTitleTemplate());
            resources.Add("LoginTitleContentTemplate", CreateTitleTemplate());
            resources.Add("ActivityIndicatorTemplate", CreateDimmedLoadingTemplate());
            resources.Add("ActivityIndicatorTransparentTemplate", CreateTransparentLoadingTemplate());
            resources.Add("SecondScreenFullscreenImage", CreateSecondContentTemplate());
            // The next three lines read keys that this method never adds, so those entries must
            // already be in the dictionary before these lines run, or the lookup fails.
            resources.Add("SecondScreenStandard", resources["SecondContentTemplate"]);
            resources.Add("SecondScreenMessage", resources["BackgroundImageView"]);
            resources.Add("SecondScreenWeb", resources["WebViewSecondContent"]);
            // The lambda builds a fresh VoteDataTemplate each time the DataTemplate creates
            // content, so instances are not shared between items.
            resources.Add("SecondScreenVote", new DataTemplate(() => new VoteDataTemplate().LoadDataTemplate()));
            resources.Add("SecondScreenVideo", CreateSecondContentVideoTemplate());
            resources.Add("SecondScreenRating", new DataTemplate(() => new AppRatingTemplate().LoadDataTemplate()));
            // LoadSecondScreenClicker is passed as the content factory and is called each time the
            // template is used, not once here.
            resources.Add("SecondScreenClicker", new DataTemplate(LoadSecondScreenClicker));
            resources.Add("SecondScreenQuiz", CreateQuizTemplate());
            resources.Add("SecondScreenDefault", CreateUnsupportedContentTemplate());

            var pageTitleStyle = new Style(typeof(Label));
            pageTitleStyle.Setters.Add(new Setter
            {
                Property = VisualElement.IsVisibleProperty,
                Value = new OnPlatform<bool> { WinPhone = true, Android = false, iOS = false }
            });
            // Only WinPhone gets a value; Android and iOS are left unset and so get the string
            // default, null.
            pageTitleStyle.Setters.Add(new Setter
            {
                Property = Label.FontFamilyProperty,
                Value = new OnPlatform<string> { WinPhone = "Segoe WP Semibold" }
            });
            // The named size is looked up once here at startup, so later changes to the device's
            // text size do not update this style.
            pageTitleStyle.Setters.Add(new Setter
            {
                Property = Label.FontSizeProperty,
                Value = Device.GetNamedSize(NamedSize.Large, typeof(Label))
            });
            resources.Add("PageTitleStyle", pageTitleStyle);

            var listViewStyle = new Style(typeof(ListView));
            listViewStyle.Setters.Add(new Setter { Property = ListView.HasUnevenRowsProperty, Value = true });
            listViewStyle.Setters.Add(new Setter { Property = ListView.SeparatorVisibilityProperty, Value = SeparatorVisibility.None });
            listViewStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            // Added without a key, this becomes an implicit style that applies to every ListView
            // in scope unless a view sets its own Style.
            resources.Add(listViewStyle);

            var buttonStyle = new Style(typeof(Button));
            buttonStyle.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = new OnPlatform<Color> { WinPhone = Color.FromHex("#99474747") }
            });
            buttonStyle.Setters.Add(new Setter
            {
                Property = Button.BorderColorProperty,
                Value = new OnPlatform<Color> { WinPhone = Color.FromHex("#99474747") }
            });
            // The Button background and border only get values on WinPhone; on other platforms the
            // OnPlatform values stay at the Color default.
            resources.Add(buttonStyle);

            var gridStyle = new Style(typeof(Grid));
            gridStyle.Setters.Add(new Setter { Property = Grid.RowSpacingProperty, Value = 0d });
            // This implicit style sets RowSpacing to zero on every Grid in scope, so rows touch
            // unless a layout sets its own spacing.
            resources.Add(gridStyle);

            var mainListItemTextStyle = new Style(typeof(Label));
            // Plain black, the same value as TitleTextColor, but written as a literal here rather
            // than taken from that resource.
            mainListItemTextStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#000000") });
            mainListItemTextStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            resources.Add("MainListItemTextStyle", mainListItemTextStyle);
        }
    }
}
