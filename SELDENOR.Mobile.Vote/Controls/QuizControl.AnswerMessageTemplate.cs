/*
 * Builds in code the view for one answer message: an 18x18 colored square next to a truncated
 * white label, both bound to the item's data. The square's color converter is looked up first in
 * this control's resources, then in the application's.
 */
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Controls
{
    public partial class QuizControl : ContentView
    {
        private object CreateAnswerMessageTemplate()
        {
            var grid = new Grid
            {
                Padding = new Thickness(6, 0),
                VerticalOptions = LayoutOptions.Center
            };
            // The Auto column fits the square; the star column gives the label all remaining
            // width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var colorBox = new Grid
            {
                WidthRequest = 18,
                HeightRequest = 18,
                VerticalOptions = LayoutOptions.Center
            };
            // If no converter resource is found, the cast yields null and the binding gets no
            // converter.
            colorBox.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("AdditionalData", converter: FindResource("StringToColorConverter") as IValueConverter));
            grid.Children.Add(colorBox);

            var messageLabel = new Label
            {
                TextColor = Color.White,
                FontSize = 11,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Column 1 is the star column, so tail truncation starts once text exceeds the
            // leftover width.
            Grid.SetColumn(messageLabel, 1);
            messageLabel.SetBinding(Label.TextProperty, new Binding("AnswerMessage"));
            grid.Children.Add(messageLabel);

            return grid;
        }

        /// <summary>
        /// A control-level entry shadows an application entry with the same key; returns null when
        /// neither holds it or no current application exists.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            var appResources = Application.Current?.Resources;
            if (appResources != null && appResources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
