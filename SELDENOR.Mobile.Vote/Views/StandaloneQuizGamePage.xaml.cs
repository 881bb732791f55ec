/*
 * Shows a quiz in which the player spreads credit over the answers. Each answer row has a slider
 * and a door image, and the page's view model is the binding context. The row template is built in
 * code rather than XAML. Each row binds to its answer, but reaches page-level state such as
 * Status, IsAnswerLimit and DoorTappedCommand through the BindingContext of the element named
 * "View". Slider moves come back to Handle_ValueChanged, which turns the percent into a credit
 * stake and recomputes the credit still unplaced.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using SELDENOR.Mobile.Vote.Extensions;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Vote.Converters;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Vote.Effects;
using SELDENOR.Mobile.Core.ViewModels;
using System;
using System.Linq;

namespace SELDENOR.Mobile.Vote.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StandaloneQuizGamePage : HeaderedContentPage
    {
        /// <summary>
        /// Also set as the page's BindingContext, so XAML bindings and the code-built rows see the
        /// same instance.
        /// </summary>
        private readonly StandaloneQuizGameViewModel _viewModel;

        public StandaloneQuizGamePage(StandaloneQuizGameViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            BindingContext = _viewModel;
            // The factory runs once per realized cell, so every answer row gets its own controls.
            // Passing the page as root lets rows use its slider handler, named elements and
            // resources.
            AnswersList.ItemTemplate = new DataTemplate(() => new AnswerCellTemplate { root = this }.LoadDataTemplate());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The view model's start and stop are tied to the page being shown and hidden, after
            // the base handling.
            _viewModel.OnStart();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _viewModel.Disappearing();
        }

        /// <summary>
        /// CreditPercentValue is read-only, so the slider sets the stake here: its percent of the
        /// answer's maximum credit, at most what is still unplaced. While the doors are open, every
        /// stake change (slider or door tap) leaves the unplaced rest as the AvailableCredit.
        /// </summary>
        void Handle_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Runs only for a slider bound to an answer, while the quiz is open and a game and
            // answer list exist. Otherwise the move changes nothing here.
            if ((sender as BindableObject)?.BindingContext is StandaloneGameAnswer answer && _viewModel.IsQuizOpened && _viewModel.ActiveGame != null && _viewModel.SelectedQuiz?.Answers != null)
            {
                // When the new value equals CreditPercentValue, the change came from the binding
                // pushing the stake back to the slider, so Credit is left as is. Only the unplaced
                // rest is recomputed.
                if (e.NewValue != answer.CreditPercentValue)
                    answer.Credit = (uint)Math.Min(Math.Round(e.NewValue / 100 * answer.AnswerMaxCredit), answer.Credit + _viewModel.AvailableCredit);
                // Stakes are summed as long and the result is clamped at zero before the uint
                // cast. Example: game credit 100 and stakes 30 + 50 leave 20. Stakes of 120 would
                // give -20, which becomes 0.
                _viewModel.AvailableCredit = (uint)Math.Max(0L, _viewModel.ActiveGame.AvailableCredit - _viewModel.SelectedQuiz.Answers.Sum(a => (long)a.Credit));
            }
        }

        private sealed partial class AnswerCellTemplate
        {
            /// <summary>
            /// Must be set before LoadDataTemplate runs, because the template reads the page's
            /// named element, handler and resources through it.
            /// </summary>
            internal StandaloneQuizGamePage root;

            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                var cellGrid = new Grid { Margin = new Thickness(0, 0, 0, 3) };

                var background = new Grid();
                // White at alpha 68 of 255 shades the row. The trigger below darkens it for a
                // wrong answer.
                background.SetValue(VisualElement.BackgroundColorProperty, Color.FromRgba(255, 255, 255, 68));
                var wrongAnswerTrigger = new DataTrigger(typeof(Grid))
                {
                    Binding = new Binding("IsWrongAnswer"),
                    Value = "True"
                };
                wrongAnswerTrigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromRgba(0, 0, 0, 68) });
                background.Triggers.Add(wrongAnswerTrigger);
                cellGrid.Children.Add(background);

                var contentGrid = new Grid { Margin = new Thickness(24, 3) };
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                contentGrid.RowDefinitions.Add(new RowDefinition());
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

                var textLabel = new Label
                {
                    TextColor = Color.White,
                    FontSize = 11,
                    FontAttributes = FontAttributes.Bold
                };
                textLabel.SetBinding(Label.TextProperty, "Text");
                contentGrid.Children.Add(textLabel);

                // Rows bind to their answer, so quiz-level bindings use this element as their
                // source and go through its BindingContext.
                var view = root.FindByName<object>("View");

                var slider = new Slider { StyleId = "Slider", Minimum = 0, Maximum = 100 };
                Grid.SetRow(slider, 1);
                Grid.SetColumn(slider, 0);
                // The handler is attached before the binding. So the value pushed from
                // CreditPercentValue also reaches it, where the equality check keeps Credit
                // unchanged.
                slider.ValueChanged += root.Handle_ValueChanged;
                slider.SetBinding(Slider.ValueProperty, "CreditPercentValue");
                slider.Effects.Add(new SliderEffect());

                // Hides the slider once the quiz shows results.
                var statusTrigger = new DataTrigger(typeof(Slider))
                {
                    Binding = new Binding("BindingContext.Status", source: view),
                    Value = StandaloneGameQuizStatus.Results
                };
                statusTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
                slider.Triggers.Add(statusTrigger);

                // The slider is hidden only when the answer limit is reached and this answer has
                // no stake. Answers that already hold credit stay adjustable.
                var answerLimitTrigger = new MultiTrigger(typeof(Slider));
                answerLimitTrigger.Conditions.Add(new BindingCondition
                {
                    Binding = new Binding("BindingContext.IsAnswerLimit", source: view),
                    Value = "True"
                });
                answerLimitTrigger.Conditions.Add(new BindingCondition
                {
                    Binding = new Binding("Credit"),
                    Value = "0"
                });
                answerLimitTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
                slider.Triggers.Add(answerLimitTrigger);
                contentGrid.Children.Add(slider);

                // Visible only while the quiz status is Closed.
                var emptyDoorImage = new Image
                {
                    IsVisible = false,
                    HeightRequest = 50,
                    WidthRequest = 50,
                    Source = (ImageSource)LoadImageResource("SELDENOR.Mobile.Vote.Images.Gameshow.EmptyDoor.png")
                };
                PlaceInDoorColumn(emptyDoorImage);
                var closedTrigger = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("BindingContext.Status", source: view),
                    Value = StandaloneGameQuizStatus.Closed
                };
                closedTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
                emptyDoorImage.Triggers.Add(closedTrigger);
                contentGrid.Children.Add(emptyDoorImage);

                var doorImage = new Image { HeightRequest = 50, WidthRequest = 50 };
                PlaceInDoorColumn(doorImage);
                // The door picture follows the slider's live Value through the converter, not the
                // stored Credit.
                doorImage.SetBinding(Image.SourceProperty, new Binding("Value",
                    converter: (IValueConverter)GetResource("QuizCreditToImageSourceConverter"),
                    source: slider));
                // The door and the open-door image swap on IsWrongAnswer, so exactly one of them
                // shows for a given answer.
                doorImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsWrongAnswer",
                    converter: (IValueConverter)GetResource("InverseBooleanConverter")));
                doorImage.GestureRecognizers.Add(CreateDoorTapGesture(view));
                contentGrid.Children.Add(doorImage);

                var openDoorImage = new Image
                {
                    HeightRequest = 50,
                    WidthRequest = 50,
                    Source = (ImageSource)LoadImageResource("SELDENOR.Mobile.Vote.Images.Gameshow.OpenDoor.png")
                };
                PlaceInDoorColumn(openDoorImage);
                openDoorImage.SetBinding(VisualElement.IsVisibleProperty, "IsWrongAnswer");
                contentGrid.Children.Add(openDoorImage);

                // The badge overlays the door in the same cell. It is hidden for a wrong answer or
                // a zero stake.
                var creditFrame = new Frame
                {
                    CornerRadius = 3,
                    BackgroundColor = Color.FromRgba(0, 0, 0, 119),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    HasShadow = false,
                    Padding = new Thickness(2, 1),
                    IsVisible = true
                };
                PlaceInDoorColumn(creditFrame);

                var frameWrongAnswerTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("IsWrongAnswer"),
                    Value = "True"
                };
                frameWrongAnswerTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
                creditFrame.Triggers.Add(frameWrongAnswerTrigger);

                var noCreditTrigger = new DataTrigger(typeof(Frame))
                {
                    Binding = new Binding("Credit"),
                    Value = "0"
                };
                noCreditTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
                creditFrame.Triggers.Add(noCreditTrigger);

                var creditLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16,
                    TextColor = Color.White,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                creditLabel.SetBinding(Label.TextProperty, new Binding("Credit",
                    converter: (IValueConverter)GetResource("QuizCreditToStringConverter")));
                // The badge sits over the middle of the door, so it carries the same tap command.
                // Otherwise taps on the badge would not reach the door.
                creditLabel.GestureRecognizers.Add(CreateDoorTapGesture(view));
                creditFrame.Content = creditLabel;
                contentGrid.Children.Add(creditFrame);

                cellGrid.Children.Add(contentGrid);
                cell.View = cellGrid;
                return cell;
            }

            /// <summary>
            /// Column 1 is the right third of the row (2:1 star widths), spanning both rows.
            /// Elements added later draw on top of earlier ones.
            /// </summary>
            private static void PlaceInDoorColumn(View element)
            {
                Grid.SetRow(element, 0);
                Grid.SetRowSpan(element, 2);
                Grid.SetColumn(element, 1);
            }

            private static TapGestureRecognizer CreateDoorTapGesture(object view)
            {
                var tapGesture = new TapGestureRecognizer();
                // The command comes from the quiz view model. The "." binding passes the row's own
                // answer as the parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.DoorTappedCommand", source: view));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                return tapGesture;
            }

            private static object LoadImageResource(string source)
            {
                // Uses the markup extension from code with no service provider, so only the Source
                // string drives the lookup.
                var extension = new ImageResourceExtension { Source = source };
                return extension.ProvideValue(null);
            }

            private object GetResource(string key)
            {
                object resource;
                // Looks in the page's resources first and falls back to the application dictionary
                // when the page has none or lacks the key.
                if (root.Resources != null && root.Resources.TryGetValue(key, out resource))
                    return resource;
                return Application.Current.Resources[key];
            }
        }
    }
}
