/*
 * Builds in code a list cell that shows an item as a full-width thumbnail with a centered play
 * icon, followed by its title and description, inside a thin colored border. Item fields bind to
 * the cell's own context. The design-color bindings instead use the page as their source, through
 * one shared helper. Converters and styles are looked up by key, first in the page's resources and
 * then in the application's.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using SELDENOR.Mobile.Core.Services;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Vote.Extensions;
using SELDENOR.Mobile.Vote.ViewModels;
using Xamarin.Forms;
using SELDENOR.Mobile.Vote.Converters;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;

namespace SELDENOR.Mobile.Vote.Views
{
    public partial class HierarchicalItemsPage : HeaderedContentPage
    {   
        private ViewCell CreateFullWidthImageItemCell()
        {
            var thumbnail = new CachedImage()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFill
            };
            // The thumbnail URL goes through a converter found by key; if that key is missing,
            // GetResource returns null and the binding has no converter.
            thumbnail.SetBinding(CachedImage.ImageUrlProperty,
                new Binding("ThumbnailUrl", converter: GetResource<IValueConverter>("UrlToDeviceIdiomSpecificUrlConverter")));

            var playIcon = new Image()
            {
                Source = new ImageResourceExtension() { Source = "SELDENOR.Mobile.Vote.Images.Icons.Play.png" }.ProvideValue(null) as ImageSource,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 50
            };
            // The icon's visibility depends on ElementType, with "video" passed to the converter
            // as its parameter.
            playIcon.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("ElementType", converter: GetResource<IValueConverter>("ElementTypeToVisibilityConverter"), converterParameter: "video"));

            // The thumbnail and icon sit in the grid's single cell, so the icon overlays the
            // image; the height is set per platform.
            var grid = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = 6,
                HeightRequest = new OnPlatform<double>
                {
                    WinPhone = 240,
                    Android = 220,
                    iOS = 160,
                },
                Children =
                {
                    thumbnail,
                    playIcon
                }
            };

            var title = new Label
            {
                FontSize = 16,
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(6, 0),
                Style = GetResource<Style>("MainListItemTextStyle"),
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
            };
            title.SetBinding(Label.TextProperty, "Title");
            title.SetBinding(Label.TextColorProperty, CreateDesignColorBinding("TextColor"));

            var description = new Label
            {
                FontSize = 14,
                Margin = new Thickness(6, 0, 6, 6),
                Style = GetResource<Style>("MainListItemTextStyle"),
                LineBreakMode = LineBreakMode.WordWrap,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Start,
            };
            description.SetBinding(Label.TextProperty, "Description");
            description.SetBinding(Label.TextColorProperty, CreateDesignColorBinding("TextColor"));

            var content = new StackLayout()
            {
                Children =
                {
                    grid,
                    title,
                    description
                }
            };
            content.SetBinding(VisualElement.BackgroundColorProperty, CreateDesignColorBinding("BackgroundColor"));

            // The one-unit bottom padding lets the border's background show as a line beneath the
            // content.
            var border = new ContentView()
            {
                Padding = new Thickness(0, 0, 0, 1),
                Content = content
            };
            border.SetBinding(VisualElement.BackgroundColorProperty, CreateDesignColorBinding("BorderColor"));

            return new ViewCell() { View = border };
        }

        /// <summary>
        /// Setting the page as source makes the path start at the page's BindingContext, not at the
        /// list item. For "TextColor" the path ends in FunctionDesign.TextColor, and the converter
        /// turns that string into a Color.
        /// </summary>
        private Binding CreateDesignColorBinding(string colorName)
        {
            return new Binding("BindingContext.ProgramViewModel.ProgramDesignConfig.FunctionDesign." + colorName,
                converter: GetResource<IValueConverter>("StringToColorConverter"),
                source: this);
        }

        /// <summary>
        /// Page resources take precedence over application resources. A value of the wrong type
        /// yields null through "as" rather than throwing, and a key missing from both also yields
        /// null.
        /// </summary>
        private T GetResource<T>(string key) where T : class
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as T;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue as T;
            return null;
        }
    }
}
