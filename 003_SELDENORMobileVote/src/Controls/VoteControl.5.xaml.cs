using SELDENOR.Mobile.Core.Resources.Styles;
using SELDENOR.Mobile.Vote.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELDENOR.Mobile.Vote.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VoteControl : ContentView
    {
        public VoteControl()
        {
            InitializeComponent();
            // Every row is built by this factory, so the selection trigger, colours and marker
            // visibility below apply to each answer option in the list.
            ListView.ItemTemplate = LoadDataTemplate();
            ListView.ItemTapped += OnItemTapped;
            ListView.ItemSelected += OnItemSelected;
        }

        private DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                // The StyleId names the cell, and the trigger and visibility bindings below take
                // this same instance as their source, so each row's highlight and marker depend
                // only on its own cell.
                SelectableListViewCell viewCell = new SelectableListViewCell { StyleId = "viewCell" };

                StackLayout stackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = new Thickness(6, 6, 6, 0),
                    Children =
                    {
                        new Grid
                        {
                            // Starting at the top keeps the row background as tall as its content,
                            // even when a wrapped message is taller than the picture.
                            VerticalOptions = LayoutOptions.Start,
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            Triggers =
                            {
                                new DataTrigger(typeof(Grid))
                                {
                                    // The trigger's binding uses the cell itself as its source
                                    // rather than the item, so the highlight follows the cell's
                                    // own IsSelected flag, and its Value "True" is the string form
                                    // that flag is compared against.
                                    Binding = new Binding(nameof(viewCell.IsSelected), source: viewCell),
                                    Value = "True",
                                    Setters =
                                    {
                                        new Setter
                                        {
                                            // While the cell is selected, this setter replaces the
                                            // plain item background bound further down with the
                                            // selected-item colour; when IsSelected turns false
                                            // the trigger stops applying and the bound item colour
                                            // shows again.
                                            Property = BackgroundColorProperty,
                                            Value = new Binding("ListDesign.SelectedItemDesign.BackgroundColor", converter: new StringToColorConverter())
                                        }
                                    }
                                }
                            },
                            ColumnDefinitions =
                            {
                                new ColumnDefinition { Width = GridLength.Auto },
                                new ColumnDefinition { Width = GridLength.Star },
                                new ColumnDefinition { Width = GridLength.Auto }
                            },
                            Children =
                            {
                                new CachedImage
                                {
                                   // This image sits in the Auto-width first column, so its height
                                   // request sets the row's left edge and the message column gets
                                   // whatever width remains.
                                   VerticalOptions = LayoutOptions.Center, 
                                   HorizontalOptions = LayoutOptions.Center,
                                   HeightRequest = Device.OnPlatform(64, 64, 100),
                                }.Bind(CachedImage.ImageUrlProperty, nameof(ImageOption.PictureURL), converter: new UrlToDeviceIdiomSpecificUrlConverter())
                                 .Column(0),

                                new Grid
                                {
                                    RowDefinitions = { new RowDefinition { Height = new GridLength(0.0, GridUnitType.Auto) } },
                                    Padding = new Thickness(6, 6),
                                    Children =
                                    {
                                        new Label()
                                        {
                                            VerticalOptions = LayoutOptions.Center, 
                                            HorizontalOptions = LayoutOptions.FillAndExpand,
                                            LineBreakMode = LineBreakMode.WordWrap,
                                        }.Bind(Label.TextProperty, nameof(ImageOption.Message))
                                         .Bind(Label.TextColorProperty, "ListDesign.ItemDesign.TextColor", BindingMode.Default, converter: new StringToColorConverter())
                                         .FontSize(nameof(NamedSize.Large)),
                                    }
                                }.Column(1),
                                
                                new StackLayout
                                {
                                    VerticalOptions = LayoutOptions.Center,
                                    Padding = new Thickness(0, 0, 6, 0),
                                    Children =
                                    {
                                        new CachedImage
                                        {
                                            // The marker column is bound to the cell's IsSelected,
                                            // so this image is shown only on the chosen row and
                                            // hidden on every other.
                                            VerticalOptions = LayoutOptions.Center, 
                                            HeightRequest = 30
                                        }.Bind(CachedImage.ImageUrlProperty, "VoteDesign.SelectedAnswerImageURL", converter: new UrlToDeviceIdiomSpecificUrlConverter())
                                    }
                                }.Column(2)
                                 .Bind(IsVisibleProperty, nameof(viewCell.IsSelected), source: viewCell)
                            }
                        }.Bind(BackgroundColorProperty, "ListDesign.ItemDesign.BackgroundColor", BindingMode.Default, converter: new StringToColorConverter())
                    }
                };

                // The horizontal stack with top-only padding leaves a six-unit gap between rows
                // and no gap below the last one.
                viewCell.View = stackLayout;

                return viewCell;
            });
        }
    }
}
