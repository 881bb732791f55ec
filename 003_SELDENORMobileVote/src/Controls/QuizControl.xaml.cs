using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using SELDENOR.Mobile.Core.Models.SignalR;
using SELDENOR.Mobile.Core.ViewModels;
using SELDENOR.Mobile.Vote.Core.Extensions;
using SELDENOR.Mobile.Vote.Touch;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Answer = SELDENOR.Mobile.Core.Models.SignalR.Answer;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Vote.Services.Formatter;
using Xamarin.Essentials;
using Grid = Xamarin.Forms.Grid;

namespace SELDENOR.Mobile.Vote.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuizControl : ContentView
    {
        #region BindableProperties
        public static readonly BindableProperty DataProperty =
            BindableProperty.Create(nameof(Data), typeof(QuizFrameData), typeof(QuizControl),
                propertyChanged: OnDataChanged, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty ChartDataProperty =
            BindableProperty.Create(nameof(ChartData), typeof(IEnumerable<QuizResult>), typeof(QuizControl),
                propertyChanged: OnChartDataChanged, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty AnswersProperty =
            BindableProperty.Create(nameof(Answers), typeof(IEnumerable<Answer>), typeof(QuizControl),
                propertyChanged: OnAnswersChanged, defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty AvailableCreditProperty =
            BindableProperty.Create(nameof(AvailableCredit), typeof(uint?), typeof(QuizControl),
                propertyChanged: OnAvailableCreditChanged, defaultBindingMode: BindingMode.TwoWay); 
        /// <summary>
        /// The default is false, so answers are listed with the stop button enabled until a limit
        /// is set.
        /// </summary>
        public static readonly BindableProperty IsAnswerLimitProperty = BindableProperty.Create(nameof(IsAnswerLimit),
                typeof(bool), typeof(QuizControl), defaultValue: false, defaultBindingMode: BindingMode.TwoWay);
        #endregion

        #region BindableProperty Events
        private static void OnDataChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is QuizControl control))
                return;

            var data = (QuizFrameData)newValue;
            var view = control.View;
            var questionLabel = control.QuestionLabel;
            var legendView = control.LegendView;

            // A null frame only hides the question and legend. Height, bars and answers stay as
            // they were.
            if (data == null)
            {
                questionLabel.IsVisible = false;
                legendView.IsVisible = false;
                return;
            }

            control.QuestionLabel.Text = data.Question;

            switch (data.TypeId)
            {
                case (int)QuizType.Ja_Nej:
                    {
                        // This is a 4:3 height: a width of 400 gives 300. Width is read at the
                        // moment Data changes, so it follows the layout size at that time.
                        view.HeightRequest = control.Width / 4 * 3;

                        // Ja_Nej fills the legend from the control's Answers, not from
                        // data.Answers, so Answers must be set for the legend to show rows.
                        var yesNoData = control.Answers;
                        var jaNejLegendCellTemplate = new DataTemplate(typeof(QuizlegendViewCell_JaNej));

                        legendView.ItemTemplate = jaNejLegendCellTemplate;
                        legendView.ItemsSource = yesNoData;
                        legendView.BackgroundColor = Color.Blue;
                        break;
                    }
                case (int)QuizType.Flere_Svarmuligheder:
                    {
                        // With no answers, the legend keeps its previous template and items.
                        if (data.Answers == null)
                            return;

                        // Two answers use 4:3 (400 → 300), three use a square (400), and any other
                        // count uses twice the 4:3 height (600).
                        if (data.Answers.Count == 2)
                            view.HeightRequest = control.Width / 4 * 3;
                        else if (data.Answers.Count == 3)
                            view.HeightRequest = control.Width;
                        else
                            view.HeightRequest = control.Width / 4 * 3 + control.Width / 4 * 3;

                        var yesNoData = control.Answers;
                        var jaNejLegendCellTemplate = new DataTemplate(typeof(QuizlegendViewCell_MultipleOptions));

                        legendView.ItemTemplate = jaNejLegendCellTemplate;
                        legendView.ItemsSource = yesNoData;
                        legendView.BackgroundColor = Color.Transparent;
                        break;
                    }
                case (int)QuizType.Status:
                    {
                        if (data.Answers == null)
                            return;

                        var orderedAnswers = data.Answers.OrderByDescending(x => x.Procent);
                        // Setting Answers here calls OnAnswersChanged again. The option with the
                        // highest Procent is blue and the rest are grey.
                        control.Answers = orderedAnswers.Select((x, i) => new Answer { Text = x.Text, Color = i == 0 ? "#007AFF" : "#E0E0E0", Credit = x.Credit });

                        // The height is a 4:3 base plus a quarter of the width for each answer:
                        // width 400 with 3 answers gives 300 + 300 = 600.
                        view.HeightRequest = control.Width / 4 * 3 + control.Width / 4 * data.Answers.Count;

                        var yesNoData = control.Answers;
                        var jaNejLegendCellTemplate = new DataTemplate(typeof(QuizlegendViewCell_Status));

                        legendView.ItemTemplate = jaNejLegendCellTemplate;
                        legendView.ItemsSource = yesNoData;
                        legendView.BackgroundColor = Color.Transparent;
                        break;
                    }
            }
        }

        private static void OnChartDataChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is QuizControl control))
                return;

            // Children are cleared before the null check, so a null value still removes the old
            // bars. Column definitions are kept until real data arrives.
            control.resultGrid.Children.Clear();

            var data = (IEnumerable<QuizResult>)newValue;
            if (data == null)
                return;

            control.resultGrid.ColumnDefinitions.Clear();
            control.resultGrid.ColumnSpacing = 0;
            control.resultGrid.BackgroundColor = Color.Transparent;

            // The columns are star-sized by Procent, so bar widths keep the vote ratio: Procent 60
            // and 40 give columns in a 3:2 ratio. Count() and ElementAt(i) enumerate the sequence
            // again on every pass, so the source must yield the same items each time.
            for (int i = 0; i < data.Count(); i++)
            {
                // The tap commands run later, so they use this per-pass copy of i to place the
                // overlay on the bar row of the tapped result.
                var index = i;
                var result = data.ElementAt(i);

                control.resultGrid.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(result.Procent, GridUnitType.Star)
                });

                var titleStack = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, BackgroundColor = Color.Transparent };
                titleStack.Children.Add(new Label
                {
                    FontSize = 10,
                    FormattedText = TextFormatter.Format($"#fff%{result.Text}%")
                });
                titleStack.GestureRecognizers.Add(new TapGestureRecognizer
                {
                    Command = new RelayCommand(() =>
                    {
                        // At most one overlay is shown. It is found by its background colour, so
                        // no other StackLayout in this grid may use the same colour, or that one
                        // would be removed instead.
                        var overlay = control.resultGrid.Children.FirstOrDefault(x => x is StackLayout s && s.BackgroundColor == Color.FromHex("#251e51"));
                        if (overlay != null)
                            control.resultGrid.Children.Remove(overlay);

                        // The overlay goes in column 0 on the tapped result's bar row.
                        // InputTransparent lets taps pass through it to the bar underneath.
                        control.resultGrid.Children.Add(new StackLayout
                        {
                            BackgroundColor = Color.FromHex("#251e51"),
                            InputTransparent = true,
                            Orientation = StackOrientation.Vertical,
                            HeightRequest = 50,
                            VerticalOptions = LayoutOptions.Fill,
                            Padding = new Thickness(10, 5),
                            Children =
                            {
                                new Label
                                {
                                    HorizontalTextAlignment = TextAlignment.Center,
                                    TextColor = Color.White,
                                    FontSize = 14,
                                    Text = $"Stemmerne falder {result.Procent}% på {result.Text}"
                                }
                            }
                        }, 0, index * 3 + 1);
                    })
                });

                // Result i takes two rows: its bar at row i*3+1 and its title at row i*3+2. The
                // XAML declares ten rows, and the grid adds rows as children need them.
                control.resultGrid.Children.Add(new Image
                {
                    Aspect = Aspect.Fill,
                    Source = $"progress_{i}.png",
                    HeightRequest = 34,
                    InputTransparent = false,
                    VerticalOptions = LayoutOptions.Fill,
                    BackgroundColor = Color.Transparent,
                    GestureRecognizers =
                    {
                        new TapGestureRecognizer
                        {
                            // This does the same as the title tap, so tapping either the bar or
                            // its title shows the same share text.
                            Command = new RelayCommand(() =>
                            {
                                var overlay = control.resultGrid.Children.FirstOrDefault(x => x is StackLayout s && s.BackgroundColor == Color.FromHex("#251e51"));
                                if (overlay != null)
                                    control.resultGrid.Children.Remove(overlay);

                                control.resultGrid.Children.Add(new StackLayout
                                {
                                    BackgroundColor = Color.FromHex("#251e51"),
                                    InputTransparent = true,
                                    Orientation = StackOrientation.Vertical,
                                    HeightRequest = 50,
                                    VerticalOptions = LayoutOptions.Fill,
                                    Padding = new Thickness(10,5),
                                    Children =
                                    {
                                        new Label
                                        {
                                            HorizontalTextAlignment = TextAlignment.Center,
                                            TextColor = Color.White,
                                            FontSize = 14,
                                            Text = $"Stemmerne falder {result.Procent}% på {result.Text}"
                                        }
                                    }
                                }, 0, index * 3 + 1);
                            })
                        }
                    }
                }, 0, i * 3 + 1);

                control.resultGrid.Children.Add(titleStack, 0, i * 3 + 2);
                // A span of 50 makes the title cover all percentage columns. Grid limits the span
                // to the columns that exist.
                Grid.SetColumnSpan(titleStack, 50);
            }
        }
        /// <summary>
        /// This is async void: callers do not wait for the storage read or the bonus sends, and any
        /// exception from them is not returned to the caller.
        /// </summary>
        private static async void OnAnswersChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is QuizControl control))
                return;

            var data = (IEnumerable<Answer>)newValue;
            if (data == null)
                return;

            // Answers marked IsCorrect are left out of every list below. The query is deferred, so
            // it is evaluated again each time it is enumerated.
            var data_filter = data.Where(x => !x.IsCorrect);

            if (!control.IsAnswerLimit)
            {
                control.StopQuizButton.IsEnabled = true;
                control.StopQuizButton.BorderThickness = 0;

                var answerControl = control.GameOverviewLayout;

                answerControl.RowDefinitions.Clear();

                foreach (var item in data_filter)
                {
                    // This changes the shared Answer objects, so other views bound to them see the
                    // new colour.
                    item.Color = "#007AFF";

                    // Each row is 0.25 star, so four rows split the height equally. More rows
                    // share the same height.
                    answerControl.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.25, GridUnitType.Star) });

                    answerControl.Children.Add(new Label
                    {
                        InputTransparent = true,
                        FontFamily = "Arial Rounded MT Bold",
                        HorizontalTextAlignment = TextAlignment.End,
                        VerticalTextAlignment = TextAlignment.Center,
                        Text = item.Text,
                        TextColor = Color.FromHex(item.Color)
                    }, 0, answerControl.RowDefinitions.Count - 1);

                    answerControl.Children.Add(new Label
                    {
                        InputTransparent = true,
                        FontFamily = "Arial Rounded MT Bold",
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Center,
                        Text = item.Credit.ToString(),
                        TextColor = Color.FromHex(item.Color)
                    }, 1, answerControl.RowDefinitions.Count - 1);
                }
            }

            if (control.IsAnswerLimit)
            {
                // The credit is stored as a string. A missing key gives null, and Convert.ToInt32
                // turns null into 0.
                var availableCredit = await SecureStorage.GetAsync(StorageConst.AvailableCredit);

                var tasks = new List<Task>();
                long currentCredit = 0;

                var orderedAnswers = data_filter.OrderByDescending(x => x.Credit);

                // Bonus messages are sent only when no answers are set yet or some answer has zero
                // credit. Setting Answers here calls this handler again with the ordered list.
                if (control.Answers == null || control.Answers.Any(x => x.Credit == 0))
                {
                    control.Answers = orderedAnswers;
                    currentCredit = Convert.ToInt32(availableCredit);

                    foreach (var item in data_filter)
                    {
                        var bonusMsg = new BonusMessage
                        {
                            Type = MessageType.BonusTaken,
                            Id = Guid.NewGuid(),
                            Message = $"Prøv igen. Du har {currentCredit} point.",
                            Time = DateTimeOffset.UtcNow,
                            Credit = item.Credit
                        };

                        // Random.Next(1, 10) picks a value from 1 to 9, because the upper bound is
                        // exclusive.
                        tasks.Add(SignalRService.SendBonusMessage(Shared.Random.Next(1, 10), bonusMsg));

                        if (item.IsComing)
                        {
                            currentCredit += item.Credit;
                        }
                    }

                    // All sends run at the same time. The button and the list update only after
                    // every send has finished.
                    await Task.WhenAll(tasks);
                }

                control.StopQuizButton.IsEnabled = false;
                control.StopQuizButton.BorderColor = Color.White;
                control.StopQuizButton.BorderThickness = 2;


                // This sets Answers a second time, so the handler can run again with the sorted,
                // filtered list.
                control.Answers = orderedAnswers;


                var answerControl = control.GameOverviewLayout;

                answerControl.RowDefinitions.Clear();

                foreach (var item in orderedAnswers)
                {
                    // IsComing answers are blue and the others grey, both in the list and in the
                    // legend bound to Answers.
                    item.Color = item.IsComing ? "#007AFF" : "#E0E0E0";

                    answerControl.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.25, GridUnitType.Star) });

                    answerControl.Children.Add(new Label
                    {
                        InputTransparent = true,
                        FontFamily = "Arial Rounded MT Bold",
                        HorizontalTextAlignment = TextAlignment.End,
                        VerticalTextAlignment = TextAlignment.Center,
                        Text = item.Text,
                        TextColor = Color.FromHex(item.Color)
                    }, 0, answerControl.RowDefinitions.Count - 1);

                    answerControl.Children.Add(new Label
                    {
                        InputTransparent = true,
                        FontFamily = "Arial Rounded MT Bold",
                        HorizontalTextAlignment = TextAlignment.Start,
                        VerticalTextAlignment = TextAlignment.Center,
                        Text = item.Credit.ToString(),
                        TextColor = Color.FromHex(item.Color)
                    }, 1, answerControl.RowDefinitions.Count - 1);
                }
            }
        }
        private static void OnAvailableCreditChanged(BindableObject bindable, object oldValue, object newValue) { }
        #endregion
    }
}
