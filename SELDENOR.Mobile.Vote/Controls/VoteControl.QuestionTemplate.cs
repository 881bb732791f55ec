/*
 * Builds in code the view for a vote question: a padded stack holding a centered two-row grid,
 * with a medium label for the message above a small label for the sub-message. Each label binds
 * its text and color to paths on View, and stays hidden until a data trigger on its text shows it.
 */
using SELDENOR.Mobile.Vote.Extensions;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Controls
{
    public partial class VoteControl : ContentView
    {
        private object LoadQuestionTemplate()
        {
            var layout = new StackLayout
            {
                Padding = new Thickness(6, 6, 0, 0)
            };

            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.CenterAndExpand
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var messageLabel = CreateQuestionLabel("VoteData.Question.Message", NamedSize.Medium);
            grid.Children.Add(messageLabel);

            var subMessageLabel = CreateQuestionLabel("VoteData.Question.SubMessage", NamedSize.Small);
            // Without this the sub-message would share row 0 with the message and draw over it.
            Grid.SetRow(subMessageLabel, 1);
            grid.Children.Add(subMessageLabel);

            layout.Children.Add(grid);
            return layout;
        }

        private Label CreateQuestionLabel(string textPath, NamedSize fontSize)
        {
            var label = new Label
            {
                FontSize = Device.GetNamedSize(fontSize, typeof(Label)),
                LineBreakMode = LineBreakMode.WordWrap,
                IsVisible = false,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            label.SetBinding(Label.TextProperty, new Binding(textPath, source: View));
            // The color is read as a string from the design settings and turned into a color by
            // the converter looked up by name.
            label.SetBinding(Label.TextColorProperty, new Binding("DesignConfig.AppDesign.TextColor",
                converter: FindConverter("StringToColorConverter"), source: View));

            // This trigger binds the same text path through the converter. Its setter applies only
            // while the result matches "True", and otherwise the label falls back to hidden.
            var visibilityTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding(textPath, converter: FindConverter("NullToVisibilityConverter"), source: View),
                Value = "True"
            };
            visibilityTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
            label.Triggers.Add(visibilityTrigger);

            return label;
        }
    }
}
