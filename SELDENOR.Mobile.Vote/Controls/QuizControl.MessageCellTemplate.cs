/*
 * Builds, in code, the list cell for one quiz message: a tinted background grid with a content
 * grid laid over it, holding the message text in the left two-thirds and a door image with a
 * credit badge on top in the right third. Most elements bind to the cell's own item, while some
 * triggers and the door tap command bind back to the owning QuizControl through the stored view
 * reference. Converters come from FindResource, which prefers the control's resources over the
 * application's.
 */
using SELDENOR.Mobile.Core.Models.SignalR;
using SELDENOR.Mobile.Vote.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Frame = Xamarin.Forms.Frame;

namespace SELDENOR.Mobile.Vote.Controls
{
    public partial class QuizControl : ContentView
    {
        /// <summary>
        /// Builds the cell that shows a single quiz message together with its credit badge and door image
        /// </summary>
        private sealed class MessageCellTemplate
        {
            /// <summary>
            /// Owning control, used as the binding source for quiz-wide state and the tap command,
            /// and as the first place to look up converters.
            /// </summary>
            private readonly QuizControl view;

            internal MessageCellTemplate(QuizControl view)
            {
                this.view = view;
            }

            /// <summary>
            /// Each call creates a new, independent ViewCell with its own controls, triggers and
            /// bindings, and looks the converters up again.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Background that turns dark when the answer was wrong
                var background = new Grid
                {
                    BackgroundColor = Color.FromHex("#44FFFFFF")
                };
                // Bound to the cell's item, so only a row whose answer was wrong switches from a
                // translucent white to a translucent black background.
                var wrongAnswerBackground = new DataTrigger(typeof(Grid))
                {
                    Binding = new Binding("IsWrongAnswer"),
                    Value = "True"
                };
                wrongAnswerBackground.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#44000000") });
                background.Triggers.Add(wrongAnswerBackground);

                // Message text
                var message = new Label
                {
                    TextColor = Color.White,
                    FontSize = 11,
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.Start
                };
                Grid.SetRow(message, 0);
                Grid.SetRowSpan(message, 2);
                message.SetBinding(Label.TextProperty, new Binding("Message"));
                // Reads the quiz state from the control's BindingContext rather than the item, so
                // every cell changes together when the quiz closes: the font size then follows the
                // AdaptiveFontSize binding and the text is centred vertically.
                var quizClosedMessage = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("BindingContext.QuizData.IsQuizOpen", source: view),
                    Value = "False"
                };
                quizClosedMessage.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = new Binding("AdaptiveFontSize") });
                quizClosedMessage.Setters.Add(new Setter { Property = Xamarin.Forms.View.VerticalOptionsProperty, Value = LayoutOptions.Center });
                message.Triggers.Add(quizClosedMessage);

                // Door image showing the credit
                var door = new Image
                {
                    HeightRequest = 50d,
                    WidthRequest = 50d
                };
                Grid.SetRow(door, 0);
                Grid.SetRowSpan(door, 2);
                Grid.SetColumn(door, 1);
                // The QuizCreditToImageSourceConverter resource picks the picture from the credit
                // percentage; a missing resource gives a null converter, while a resource of
                // another type makes this cast throw.
                door.SetBinding(Image.SourceProperty, new Binding("CreditPercentValue", converter: (IValueConverter)FindResource("QuizCreditToImageSourceConverter")));
                var openDoor = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("IsWrongAnswer"),
                    Value = "True"
                };
                // While IsWrongAnswer is true, this setter replaces the converted source with the
                // open-door image.
                openDoor.Setters.Add(new Setter
                {
                    Property = Image.SourceProperty,
                    Value = new ImageResourceExtension { Source = "SELDENOR.Mobile.Vote.Images.Gameshow.OpenDoor.png" }.ProvideValue(null)
                });
                door.Triggers.Add(openDoor);
                var doorTapped = new TapGestureRecognizer();
                // The command lives on the control's view model, and the parameter "." passes the
                // whole cell item, so the handler knows which message's door was tapped.
                doorTapped.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DoorTappedCommand", source: view));
                doorTapped.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                door.GestureRecognizers.Add(doorTapped);

                // Credit badge
                var creditBadge = new Frame
                {
                    CornerRadius = 3f,
                    BackgroundColor = Color.FromHex("#77000000"),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HasShadow = false,
                    Padding = new Thickness(2d, 1d),
                    IsVisible = true
                };
                // The badge uses the same grid cell as the door and is added after it, so it is
                // drawn centred over the door image.
                Grid.SetRow(creditBadge, 0);
                Grid.SetRowSpan(creditBadge, 2);
                Grid.SetColumn(creditBadge, 1);

                // Each of the three triggers only hides the badge, so it shows only while none of
                // them matches: the answer is not wrong, the credit is not 0 and the quiz is not
                // closed.
                var wrongAnswerBadge = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("IsWrongAnswer"),
                    Value = "True"
                };
                wrongAnswerBadge.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
                creditBadge.Triggers.Add(wrongAnswerBadge);

                var noCreditBadge = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("Credit"),
                    Value = "0"
                };
                noCreditBadge.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
                creditBadge.Triggers.Add(noCreditBadge);

                // Unlike the other two triggers, this one reads the control's Data.QuizStatus and
                // compares it with the enum value QuizStatus.Closed.
                var quizStatusBadge = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("Data.QuizStatus", source: view),
                    Value = QuizStatus.Closed
                };
                quizStatusBadge.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
                creditBadge.Triggers.Add(quizStatusBadge);

                var creditText = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                creditText.SetBinding(Label.TextProperty, new Binding("Credit", converter: (IValueConverter)FindResource("QuizCreditToStringConverter")));
                creditBadge.Content = creditText;

                // Content grid
                var content = new Grid
                {
                    Margin = new Thickness(24d, 3d)
                };
                content.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                content.RowDefinitions.Add(new RowDefinition());
                // Star widths of 2 and 1 split the space 2:1; in a 300-unit cell, the 24-unit side
                // margins leave 252, so the message gets 168 and the door column 84.
                content.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                content.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                content.Children.Add(message);
                content.Children.Add(door);
                content.Children.Add(creditBadge);

                var root = new Grid
                {
                    Margin = new Thickness(0d, 0d, 0d, 3d)
                };
                // Both children share the root's single cell; the background is added first, so it
                // is drawn under the content and fills the row.
                root.Children.Add(background);
                root.Children.Add(content);

                return new ViewCell { View = root };
            }

            /// <summary>
            /// Looks up a resource in the control first and then in the application
            /// </summary>
            private object FindResource(string key)
            {
                object value;
                // The control's own dictionary is checked first, so its converter wins over an
                // application resource with the same key.
                if (view.Resources != null && view.Resources.TryGetValue(key, out value))
                    return value;

                // Needed because value is unassigned when view.Resources is null; it stays null if
                // there is no current application, no application resources or no entry for the
                // key.
                value = null;
                Application.Current?.Resources?.TryGetValue(key, out value);
                return value;
            }
        }
    }
}
