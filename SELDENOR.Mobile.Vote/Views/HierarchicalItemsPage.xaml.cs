/*
 * Binds the page to its HierarchicalItemsViewModel and fills the list's template selector with
 * templates whose cells are built in code. The view model's OnStart runs each time the page
 * appears. The title-only cell is a bordered two-column row: on the left a thumbnail with a play
 * icon over it, whose visibility comes from the item's element type, and on the right a bold
 * wrapped title. Its colours bind through the page to the design config shared by all rows, while
 * thumbnail, title and element type bind to each row's own item. Resources are looked up in the
 * page first, then in the application.
 */
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Vote.Extensions;
using SELDENOR.Mobile.Core.ViewModels;
using SELDENOR.Mobile.Vote.TemplateSelectors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELDENOR.Mobile.Vote.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HierarchicalItemsPage : HeaderedContentPage
    {
        private readonly HierarchicalItemsViewModel _viewModel;

        /// <summary>
        /// Navigation builds the page with exactly one argument, so the view model is the only
        /// parameter. The XAML's placeholder layouts are replaced by the code-built rows.
        /// </summary>
        public HierarchicalItemsPage(HierarchicalItemsViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            BindingContext = _viewModel;

            // The cast needs the XAML to set ItemTemplate to a
            // HierarchicalElementDataTemplateSelector, or it throws InvalidCastException. It must
            // come after InitializeComponent, which creates the list view.
            var selector = (HierarchicalElementDataTemplateSelector)HierarchicalItemsListView.ItemTemplate;
            // A DataTemplate built from a factory calls it for every cell it creates, so each row
            // gets its own view tree.
            selector.DefaultOnlyTitleTemplate = new DataTemplate(CreateOnlyTitleItemCell);
            selector.DefaultTemplate = new DataTemplate(CreateDefaultItemCell);
            selector.FullWidthImageTemplate = new DataTemplate(CreateFullWidthImageItemCell);
            // The card template is produced by a separate template object, which is handed this
            // page in parentValues.
            selector.FullWidthImageCardTemplate = new DataTemplate(() => new FullWidthImageCardCellTemplate { parentValues = new object[] { this } }.LoadDataTemplate());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _viewModel.OnStart();
        }

        private object CreateOnlyTitleItemCell()
        {
            var cell = new ViewCell();

            // The 1-unit bottom padding lets this grid's background show below contentGrid as a
            // thin line, which is what makes it a border.
            var borderGrid = new Grid
            {
                Padding = new Thickness(0d, 0d, 0d, 1d)
            };
            // With source: this, the path is resolved from the page, not the row item, so every
            // row uses the page view model's design colours.
            borderGrid.SetBinding(VisualElement.BackgroundColorProperty, new Binding(
                "BindingContext.ProgramViewModel.ProgramDesignConfig.FunctionDesign.BorderColor",
                converter: (IValueConverter)FindStaticResource("StringToColorConverter"),
                source: this));

            var contentGrid = new Grid();
            contentGrid.SetBinding(VisualElement.BackgroundColorProperty, new Binding(
                "BindingContext.ProgramViewModel.ProgramDesignConfig.FunctionDesign.BackgroundColor",
                converter: (IValueConverter)FindStaticResource("StringToColorConverter"),
                source: this));
            // The 2* and 4* columns split the width one third to two thirds. On a 300-unit row the
            // image column gets 100 and the title column gets 200.
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2d, GridUnitType.Star) });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4d, GridUnitType.Star) });

            var imageGrid = new Grid
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(6d, 6d, 6d, 0d),
                HeightRequest = new OnPlatform<double>
                {
                    WinPhone = 100d,
                    Android = 80d,
                    iOS = 80d
                }
            };

            var thumbnail = new CachedImage
            {
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // No source is given, so this binding resolves against the row's own item.
            thumbnail.SetBinding(CachedImage.ImageUrlProperty, new Binding(
                "ThumbnailUrl",
                converter: (IValueConverter)FindStaticResource("UrlToDeviceIdiomSpecificUrlConverter")));
            thumbnail.SetValue(Image.AspectProperty, Aspect.AspectFit);
            imageGrid.Children.Add(thumbnail);

            // The extension is used directly in code, so ProvideValue is called with a null
            // service provider instead of going through XAML parsing.
            var playIconSource = new ImageResourceExtension
            {
                Source = "SELDENOR.Mobile.Vote.Images.Icons.Play.png"
            };
            var playIcon = new Image
            {
                Source = (ImageSource)playIconSource.ProvideValue(null),
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                HeightRequest = 50d
            };
            // The converter receives "video" as its parameter, so the icon's visibility follows
            // how the item's ElementType compares to that value.
            playIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding(
                "ElementType",
                converter: (IValueConverter)FindStaticResource("ElementTypeToVisibilityConverter"),
                converterParameter: "video"));
            imageGrid.Children.Add(playIcon);

            // No column is set, so the image stays in column 0.
            contentGrid.Children.Add(imageGrid);

            var titleLabel = new Label();
            Grid.SetColumn(titleLabel, 1);
            titleLabel.SetBinding(Label.TextProperty, "Title");
            titleLabel.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
            titleLabel.FontAttributes = FontAttributes.Bold;
            titleLabel.Margin = new Thickness(6d);
            titleLabel.SetBinding(Label.TextColorProperty, new Binding(
                "BindingContext.ProgramViewModel.ProgramDesignConfig.FunctionDesign.TextColor",
                converter: (IValueConverter)FindStaticResource("StringToColorConverter"),
                source: this));
            // The style is assigned after FontSize, FontAttributes and Margin. Locally set values
            // take precedence over style setters, so those three stay as set above.
            titleLabel.Style = (Style)FindStaticResource("MainListItemTextStyle");
            titleLabel.LineBreakMode = LineBreakMode.WordWrap;
            titleLabel.VerticalTextAlignment = TextAlignment.Center;
            titleLabel.VerticalOptions = LayoutOptions.Center;
            contentGrid.Children.Add(titleLabel);

            borderGrid.Children.Add(contentGrid);
            cell.View = borderGrid;
            return cell;
        }

        /// <summary>
        /// Only the page's own dictionary and then the application's are searched. A missing key
        /// returns null, and the casts at the call sites pass that null through without throwing.
        /// </summary>
        private object FindStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }

            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }

            return null;
        }
    }
}
