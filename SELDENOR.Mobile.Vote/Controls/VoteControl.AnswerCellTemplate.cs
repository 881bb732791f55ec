/*
 * Builds one list row in code: a SelectableListViewCell wrapping a padded horizontal stack around
 * a three-column grid that holds an answer picture, the answer message and a "sent" image. Every
 * binding without an explicit source reads from the item the cell is bound to, such as its
 * Message, PictureURL, IsSendingDone and ListDesign or VoteDesign colours and URLs. Converters are
 * fetched through FindResource, which searches parentValues first and then the application
 * resources. parentValues should therefore be set before LoadDataTemplate runs if the converters
 * live in page-level resources.
 */
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SELDENOR.Mobile.Vote.Controls
{
    public partial class VoteControl : ContentView
    {
        private sealed partial class AnswerCellTemplate
        {
            /// <summary>
            /// Elements whose Resources are searched in array order by FindResource; when null,
            /// only the application resources are consulted.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Each call builds a fresh cell and element tree and returns it; only resources found
            /// by FindResource can be shared between calls.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var viewCell = new SelectableListViewCell();
                // A name scope on the cell registers it as "viewCell", so name lookups inside this
                // tree resolve to this cell.
                var nameScope = new NameScope();
                NameScope.SetNameScope(viewCell, nameScope);
                ((INameScope)nameScope).RegisterName("viewCell", viewCell);
                // An existing StyleId is kept; the default is applied only when none is set.
                if (viewCell.StyleId == null)
                {
                    viewCell.StyleId = "viewCell";
                }
                // The source is the cell itself, so the path reads SelectionEnabled from whatever
                // object is currently the cell's BindingContext.
                viewCell.SetBinding(SelectableListViewCell.IsCellSelectionEnabledProperty,
                    new Binding("BindingContext.SelectionEnabled", source: viewCell));

                var outerStack = new StackLayout
                {
                    Padding = new Thickness(6, 6, 6, 0),
                    Orientation = StackOrientation.Horizontal
                };

                var rowGrid = new Grid
                {
                    VerticalOptions = LayoutOptions.Start,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                // If "StringToColorConverter" is in neither parentValues nor the application
                // resources, FindResource throws here and no cell is built.
                rowGrid.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("ListDesign.ItemDesign.BackgroundColor",
                        converter: (IValueConverter)FindResource("StringToColorConverter")));

                // The trigger compares IsSelected with the string "True". While it matches, the
                // setter below replaces the normal item colour with the selected-item colour; that
                // colour reverts when the trigger stops matching.
                var selectedTrigger = new DataTrigger(typeof(Grid))
                {
                    Binding = new Binding("IsSelected", source: viewCell),
                    Value = "True"
                };
                selectedTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.BackgroundColorProperty,
                    Value = new Binding("ListDesign.SelectedItemDesign.BackgroundColor",
                        converter: (IValueConverter)FindResource("StringToColorConverter"))
                });
                rowGrid.Triggers.Add(selectedTrigger);

                // Columns: picture at its natural width, message taking all remaining width, sent
                // indicator at its natural width.
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                rowGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                var picture = new CachedImage
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(picture, 0);
                picture.SetBinding(CachedImage.ImageUrlProperty,
                    new Binding("PictureURL",
                        converter: (IValueConverter)FindResource("UrlToDeviceIdiomSpecificUrlConverter")));
                var pictureHeight = new OnPlatform<double>
                {
                    WinPhone = 100d,
                    Android = 64d,
                    iOS = 64d
                };
                // The OnPlatform value converts to the current platform's height, e.g. 64 on
                // Android or iOS and 100 on WinPhone.
                picture.HeightRequest = pictureHeight;
                rowGrid.Children.Add(picture);

                var textGrid = new Grid
                {
                    Padding = new Thickness(6)
                };
                Grid.SetColumn(textGrid, 1);
                textGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var messageLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                    LineBreakMode = LineBreakMode.WordWrap
                };
                messageLabel.SetBinding(Label.TextProperty, new Binding("Message"));
                messageLabel.SetBinding(Label.TextColorProperty,
                    new Binding("ListDesign.ItemDesign.TextColor",
                        converter: (IValueConverter)FindResource("StringToColorConverter")));
                textGrid.Children.Add(messageLabel);
                rowGrid.Children.Add(textGrid);

                var sentStack = new StackLayout
                {
                    VerticalOptions = LayoutOptions.Center,
                    Padding = new Thickness(0, 0, 6, 0)
                };
                Grid.SetColumn(sentStack, 2);
                // The whole sent column is hidden unless the item's IsSendingDone is true.
                sentStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSendingDone"));

                var sentImage = new CachedImage
                {
                    HeightRequest = 30d,
                    VerticalOptions = LayoutOptions.Center
                };
                sentImage.SetBinding(CachedImage.ImageUrlProperty,
                    new Binding("VoteDesign.SelectedAnswerImageURL",
                        converter: (IValueConverter)FindResource("UrlToDeviceIdiomSpecificUrlConverter")));
                sentStack.Children.Add(sentImage);
                rowGrid.Children.Add(sentStack);

                outerStack.Children.Add(rowGrid);
                // The outer stack's padding of 6 on the left, top and right, with none at the
                // bottom, separates neighbouring rows only by the top gap.
                viewCell.View = outerStack;
                return viewCell;
            }

            /// <summary>
            /// Returns the first match: for example, if parentValues[0] and the application both
            /// define the key, parentValues[0]'s value wins. Non-VisualElement entries are skipped,
            /// and a missing key throws KeyNotFoundException instead of returning null.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null
                            && element.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }
                var application = Application.Current;
                if (application != null && application.Resources != null
                    && application.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
