/*
 * Builds one list row for the hierarchical items page entirely in code and wraps it in a ViewCell.
 * Bindings without a Source resolve against the row's own item, a HierarchicalElement, and supply
 * the thumbnail, element type, title and description. Bindings with Source set to the page go
 * through the page's BindingContext into ProgramViewModel's design settings, so every row shares
 * the same border, background and text colors. The row is a border grid that holds a face grid,
 * which is split into an image column and a text column.
 */
using SELDENOR.Mobile.Core.Models.Hierarchical;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Vote.Extensions;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Views
{
    public partial class HierarchicalItemsPage : HeaderedContentPage
    {
        /// <summary>
        /// Builds the ViewCell for one list row, whose binding context is a HierarchicalElement supplying
        /// title, description, thumbnail and element type.
        /// </summary>
        private object CreateDefaultItemCell()
        {
            // The 1-unit bottom padding lets this grid's border-colored background show only as a
            // thin line under the face grid, which separates one row from the next.
            Grid borderGrid = new Grid()
            {
                Padding = new Thickness(0, 0, 0, 1),
            };

            // Source = this makes the path start at the page rather than at the row's item. That
            // is why the path begins with BindingContext.
            borderGrid.SetBinding(BackgroundColorProperty, new Binding { Converter = (IValueConverter)FindStaticResource("StringToColorConverter"), Path = "BindingContext.ProgramViewModel.ProgramDesignConfig.FunctionDesign.BorderColor", Source = this });

            Grid faceGrid = new Grid();

            faceGrid.SetBinding(BackgroundColorProperty, new Binding { Converter = (IValueConverter)FindStaticResource("StringToColorConverter"), Path = "BindingContext.ProgramViewModel.ProgramDesignConfig.FunctionDesign.BackgroundColor", Source = this });

            // The 2* and 4* widths give the image one third of the row and the text two thirds.
            // For example, a 300-unit row splits into 100 and 200.
            ColumnDefinition imageColumnDefinition = new ColumnDefinition()
            {
                Width = new GridLength(2, GridUnitType.Star),
            };

            ColumnDefinition textColumnDefinition = new ColumnDefinition()
            {
                Width = new GridLength(4, GridUnitType.Star),
            };

            // The title and description rows share the star height equally. The third row is
            // Auto-sized.
            RowDefinition titleRowDefinition = new RowDefinition()
            {
                Height = new GridLength(1, GridUnitType.Star),
            };

            RowDefinition descriptionRowDefinition = new RowDefinition()
            {
                Height = new GridLength(1, GridUnitType.Star),
            };

            RowDefinition bottomRowDefinition = new RowDefinition()
            {
                Height = GridLength.Auto,
            };

            faceGrid.ColumnDefinitions.Add(imageColumnDefinition);
            faceGrid.ColumnDefinitions.Add(textColumnDefinition);
            faceGrid.RowDefinitions.Add(titleRowDefinition);
            faceGrid.RowDefinitions.Add(descriptionRowDefinition);
            faceGrid.RowDefinitions.Add(bottomRowDefinition);

            Grid imageGrid = new Grid()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(6, 6, 6, 0),
            };

            // The image grid is in row 0 and column 0 by default. It spans the title and
            // description rows, and on iOS it also spans the bottom row.
            Grid.SetRowSpan(imageGrid, new OnPlatform<int>() { WinPhone = 2, Android = 2, iOS = 3 });

            CachedImage thumbnailView = new CachedImage()
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Aspect = Aspect.AspectFit,
            };

            // The URL is passed through the converter resource before it reaches the CachedImage.
            thumbnailView.SetBinding(CachedImage.ImageUrlProperty, new Binding { Converter = (IValueConverter)FindStaticResource("UrlToDeviceIdiomSpecificUrlConverter"), Path = nameof(HierarchicalElement.ThumbnailUrl) });
            imageGrid.Children.Add(thumbnailView);

            // The play icon is added to the same single cell as the thumbnail. Because it is added
            // after the thumbnail, it draws centered on top of it.
            Image playIconView = new Image()
            {
                Source = new ImageResourceExtension() { Source = "SELDENOR.Mobile.Vote.Images.Icons.Play.png" }.ProvideValue(null) as ImageSource,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 50,
            };

            // The converter gets "video" as its parameter, so the icon's visibility depends on how
            // the row's ElementType compares with that value.
            playIconView.SetBinding(IsVisibleProperty, new Binding { Converter = (IValueConverter)FindStaticResource("ElementTypeToVisibilityConverter"), ConverterParameter = "video", Path = nameof(HierarchicalElement.ElementType) });
            imageGrid.Children.Add(playIconView);

            faceGrid.Children.Add(imageGrid);

            Grid textTitleGrid = new Grid()
            {
                Padding = new Thickness(6),
            };

            Grid.SetRow(textTitleGrid, 0);
            Grid.SetColumn(textTitleGrid, 1);

            // On WinPhone this row is sized to the label. On Android and iOS it fills the space
            // that the outer row gives the title grid.
            RowDefinition textTitleGridRowDefinition = new RowDefinition()
            {
                Height = new OnPlatform<GridLength>()
                {
                    WinPhone = GridLength.Auto,
                    Android = GridLength.Star,
                    iOS = GridLength.Star,
                }
            };

            textTitleGrid.RowDefinitions.Add(textTitleGridRowDefinition);

            Label title = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
            };

            title.SetBinding(Label.TextProperty, new Binding(nameof(HierarchicalElement.Title)));
            title.SetBinding(Label.TextColorProperty, new Binding { Converter = (IValueConverter)FindStaticResource("StringToColorConverter"), Path = "BindingContext.ProgramViewModel.ProgramDesignConfig.FunctionDesign.TextColor", Source = this });
            // The style is applied after FontSize and FontAttributes are set directly. Values set
            // directly take precedence over the style's setters, and so does the bound TextColor.
            title.Style = FindStaticResource("MainListItemTextStyle") as Style;
            title.LineBreakMode = LineBreakMode.WordWrap;
            title.VerticalTextAlignment = TextAlignment.Center;

            textTitleGrid.Children.Add(title);

            faceGrid.Children.Add(textTitleGrid);

            Grid textDescriptionContainerGrid = new Grid()
            {
                Padding = new Thickness(6),
            };

            Grid.SetRow(textDescriptionContainerGrid, 1);
            Grid.SetColumn(textDescriptionContainerGrid, 1);

            RowDefinition textDescriptionContainerGridRowDefinition = new RowDefinition()
            {
                Height = new OnPlatform<GridLength>()
                {
                    WinPhone = GridLength.Auto,
                    Android = GridLength.Star,
                    iOS = GridLength.Star,
                }
            };

            textDescriptionContainerGrid.RowDefinitions.Add(textDescriptionContainerGridRowDefinition);

            // The description repeats the title's structure but uses the small named size and no
            // bold. It sits in row 1 of the text column.
            Label textDescription = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
            };

            textDescription.SetBinding(Label.TextProperty, new Binding(nameof(HierarchicalElement.Description)));
            textDescription.SetBinding(Label.TextColorProperty, new Binding { Converter = (IValueConverter)FindStaticResource("StringToColorConverter"), Path = "BindingContext.ProgramViewModel.ProgramDesignConfig.FunctionDesign.TextColor", Source = this });
            textDescription.Style = FindStaticResource("MainListItemTextStyle") as Style;
            textDescription.LineBreakMode = LineBreakMode.WordWrap;
            textDescription.VerticalTextAlignment = TextAlignment.Center;

            textDescriptionContainerGrid.Children.Add(textDescription);
            faceGrid.Children.Add(textDescriptionContainerGrid);

            borderGrid.Children.Add(faceGrid);

            // Only borderGrid goes into the ViewCell, because it holds every other element of the
            // row.
            return new ViewCell { View = borderGrid };
        }
    }
}
