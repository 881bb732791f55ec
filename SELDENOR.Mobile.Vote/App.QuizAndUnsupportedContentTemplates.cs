/*
 * Builds two DataTemplates for App. One wraps a QuizControl in a Grid and binds its data, answers,
 * credit, statistics and answer-limit properties to the binding context. The other shows a
 * centered, word-wrapped fixed message whose text color is bound through the app's
 * StringToColorConverter resource. Each factory lambda runs whenever a template is realized, so
 * every item gets its own fresh controls.
 */
using System;
using System.Diagnostics;
using System.Linq;
using SELDENOR.Mobile.Vote.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELDENOR.Mobile.Vote
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        internal DataTemplate CreateQuizTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                var quizControl = new QuizControl();

                quizControl.SetBinding(QuizControl.DataProperty, new Binding("QuizData", BindingMode.OneWay));
                quizControl.SetBinding(QuizControl.AnswersProperty, new Binding("QuizAnswers"));
                quizControl.SetBinding(QuizControl.AvailableCreditProperty, new Binding("AvailableQuizCredit"));
                quizControl.SetBinding(QuizControl.ChartDataProperty, new Binding("QuizStatistics"));
                // TwoWay lets the control push its IsAnswerLimit changes back into the binding
                // context, while the quiz data above flows only into the control.
                quizControl.SetBinding(QuizControl.IsAnswerLimitProperty, new Binding("IsAnswerLimit", BindingMode.TwoWay));

                grid.Children.Add(quizControl);
                return grid;
            });
        }

        internal DataTemplate CreateUnsupportedContentTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid { Padding = new Thickness(12) };
                var label = new Label
                {
                    Text = "A tartalmat a program jelenlegi verziójával nem lehet megjeleníteni.",
                    LineBreakMode = LineBreakMode.WordWrap,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                    HorizontalTextAlignment = TextAlignment.Center
                };

                // The converter is fetched from Resources each time the factory runs, so the
                // StringToColorConverter key must exist by then or the lookup fails.
                label.SetBinding(Label.TextColorProperty,
                    new Binding("ProgramViewModel.ProgramDesignConfig.AppDesign.TextColor",
                        converter: (IValueConverter)Resources["StringToColorConverter"]));

                grid.Children.Add(label);
                return grid;
            });
        }
    }
}
