/*
 * Builds, in code, the list cell for one quiz answer: a message label and a 0–100 slider on the
 * left, and a door image with a credit badge on the right, over a background that changes for
 * wrong answers. Each visual state comes from triggers on the item's IsWrongAnswer and Credit and
 * on properties reached through View. Taps on the door or the badge run the same DoorTappedCommand
 * with the row's item as parameter, and slider changes also reach Handle_ValueChanged.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SELDENOR.Mobile.Vote.Effects;
using SELDENOR.Mobile.Core.Models.SignalR;
using SELDENOR.Mobile.Vote.Converters;
using SELDENOR.Mobile.Vote.Extensions;
using Frame = Xamarin.Forms.Frame;

namespace SELDENOR.Mobile.Vote.Controls
{
    public partial class QuizControl : ContentView
    {
        private ViewCell CreateQuizItemCell()
        {
            var cell = new ViewCell();

            var cellGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 3)
            };

            var background = new Grid
            {
                BackgroundColor = new Color(1, 1, 1, 0.2666666805744171)
            };
            // While the item's IsWrongAnswer matches, the background swaps its colour for the one
            // in the setter, and the original returns when the condition stops matching.
            var wrongBackgroundTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("IsWrongAnswer"),
                Value = "True"
            };
            wrongBackgroundTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = new Color(0, 0, 0, 0.2666666805744171)
            });
            background.Triggers.Add(wrongBackgroundTrigger);
            // Added first so it sits under contentGrid, which is added last and
            // therefore draws on top.
            cellGrid.Children.Add(background);

            var contentGrid = new Grid
            {
                Margin = new Thickness(24, 3)
            };
            // Row 0 sizes to the message text and row 1 takes the remaining height for the slider.
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            contentGrid.RowDefinitions.Add(new RowDefinition());
            // The 2:1 star split gives the slider two thirds of the width; for example, 300 units
            // inside the margins become 200 for the slider column and 100 for the door column.
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var messageLabel = new Label
            {
                TextColor = Color.White,
                FontSize = 11,
                FontAttributes = FontAttributes.Bold
            };
            messageLabel.SetBinding(Label.TextProperty, new Binding("Message"));
            contentGrid.Children.Add(messageLabel);

            var slider = new Slider
            {
                StyleId = "Slider"
            };
            Grid.SetRow(slider, 1);
            Grid.SetColumn(slider, 0);
            // Minimum and Maximum are set before the value binding because Slider keeps Value
            // inside its range; with the default Maximum of 1, a bound 60 would be cut to 1.
            slider.Minimum = 0;
            slider.Maximum = 100;
            // The handler is attached before the binding, so the first bound CreditPercentValue
            // can itself raise Handle_ValueChanged when it differs from 0.
            slider.ValueChanged += Handle_ValueChanged;
            slider.SetBinding(Slider.ValueProperty, new Binding("CreditPercentValue"));
            slider.Effects.Add(new SliderEffect());

            // Hides the slider only when both conditions hold: the answer limit is set on the
            // object returned by View, and this item's Credit matches "0".
            var answerLimitTrigger = new MultiTrigger(typeof(Slider));
            answerLimitTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("IsAnswerLimit", source: View),
                Value = "True"
            });
            answerLimitTrigger.Conditions.Add(new BindingCondition
            {
                Binding = new Binding("Credit"),
                Value = "0"
            });
            answerLimitTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.IsVisibleProperty,
                Value = false
            });
            slider.Triggers.Add(answerLimitTrigger);

            // Disables rather than hides the slider once ActiveQuizValidity, read from View's
            // BindingContext, equals TimeSpan.Zero, so the current value stays visible.
            var expiredTrigger = new DataTrigger(typeof(Slider))
            {
                Binding = new Binding("BindingContext.ActiveQuizValidity", source: View),
                Value = TimeSpan.Zero
            };
            expiredTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.IsEnabledProperty,
                Value = false
            });
            slider.Triggers.Add(expiredTrigger);
            contentGrid.Children.Add(slider);

            var doorImage = new Image
            {
                HeightRequest = 50,
                WidthRequest = 50
            };
            Grid.SetRow(doorImage, 0);
            Grid.SetRowSpan(doorImage, 2);
            Grid.SetColumn(doorImage, 1);
            // The image follows the slider's live Value, not the item's property, so the picture
            // updates while the thumb is being dragged.
            doorImage.SetBinding(Image.SourceProperty, new Binding("Value",
                converter: (IValueConverter)FindResource("QuizCreditToImageSourceConverter"),
                source: slider));

            // While IsWrongAnswer matches, this setter replaces the slider-driven image with the
            // open door picture.
            var openDoorTrigger = new DataTrigger(typeof(Image))
            {
                Binding = new Binding("IsWrongAnswer"),
                Value = "True"
            };
            openDoorTrigger.Setters.Add(new Setter
            {
                Property = Image.SourceProperty,
                Value = new ImageResourceExtension
                {
                    Source = "SELDENOR.Mobile.Vote.Images.Gameshow.OpenDoor.png"
                }.ProvideValue(null)
            });
            doorImage.Triggers.Add(openDoorTrigger);

            var doorTap = new TapGestureRecognizer();
            doorTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DoorTappedCommand", source: View));
            // The "." path passes the row's own item, so the command can tell which answer was
            // tapped.
            doorTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            doorImage.GestureRecognizers.Add(doorTap);
            contentGrid.Children.Add(doorImage);

            // Shares row 0–1 and column 1 with the door image and is added after it, so the badge
            // draws over the door.
            var creditGrid = new Grid();
            Grid.SetRow(creditGrid, 0);
            Grid.SetRowSpan(creditGrid, 2);
            Grid.SetColumn(creditGrid, 1);

            // The badge is hidden for a wrong answer or a Credit matching "0"; either trigger
            // alone is enough.
            var wrongCreditTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("IsWrongAnswer"),
                Value = "True"
            };
            wrongCreditTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.IsVisibleProperty,
                Value = false
            });
            creditGrid.Triggers.Add(wrongCreditTrigger);

            var noCreditTrigger = new DataTrigger(typeof(Grid))
            {
                Binding = new Binding("Credit"),
                Value = "0"
            };
            noCreditTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.IsVisibleProperty,
                Value = false
            });
            creditGrid.Triggers.Add(noCreditTrigger);

            var creditFrame = new Frame
            {
                CornerRadius = 3,
                BackgroundColor = new Color(0, 0, 0, 0.46666666865348816),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HasShadow = false,
                Padding = new Thickness(2, 1)
            };

            var creditLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 16,
                TextColor = Color.White,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            creditLabel.SetBinding(Label.TextProperty, new Binding("Credit",
                converter: (IValueConverter)FindResource("QuizCreditToStringConverter")));

            // Wired to the same command and parameter as the door, so tapping the badge acts as a
            // tap on the door underneath it.
            var creditTap = new TapGestureRecognizer();
            creditTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DoorTappedCommand", source: View));
            creditTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            creditLabel.GestureRecognizers.Add(creditTap);

            creditFrame.Content = creditLabel;
            creditGrid.Children.Add(creditFrame);
            contentGrid.Children.Add(creditGrid);

            // Added after background, so it draws on top within cellGrid.
            cellGrid.Children.Add(contentGrid);
            cell.View = cellGrid;
            return cell;
        }
    }
}
