using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using SELDENOR.Mobile.Core.Models;
using SELDENOR.Mobile.Core.Models.Config;
using SELDENOR.Mobile.Core.Models.SignalR;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Controls
{
    public partial class VoteControl : ContentView
    {
        public static readonly BindableProperty VoteDataProperty = BindableProperty.Create(nameof(VoteData), typeof(VoteFrameData), typeof(VoteControl),
            propertyChanged: (bindable, oldValue, newValue) => { ((VoteControl)bindable)._cells.Clear(); ((VoteControl)bindable).SetScoreRange((VoteFrameData)newValue); });
        public static readonly BindableProperty AnswerSelectedCommandProperty = BindableProperty.Create(nameof(AnswerSelectedCommand), typeof(ICommand), typeof(VoteControl));
        public static readonly BindableProperty CheckInCommandProperty = BindableProperty.Create(nameof(CheckInCommand), typeof(ICommand), typeof(VoteControl));
        public static readonly BindableProperty DesignConfigProperty = BindableProperty.Create(nameof(DesignConfig), typeof(DesignConfig), typeof(VoteControl));
        public static readonly BindableProperty SelectedAnswersProperty = BindableProperty.Create(nameof(SelectedAnswers), typeof(IEnumerable), typeof(VoteControl), defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((VoteControl)bindable).UpdateSelection());
        // The score stays in the slider's range, as the slider keeps its own value, so the two never
        // push different values back and forth (while a vote's range is not set, or the content is
        // being removed).
        public static readonly BindableProperty ScoreValueProperty = BindableProperty.Create(nameof(ScoreValue), typeof(uint), typeof(VoteControl), 0u, BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => ((VoteControl)bindable).SelectScoreButton(),
            coerceValue: (bindable, value) => ((VoteControl)bindable)._isSettingScoreRange ? ((VoteControl)bindable).ScoreValue
                : ((VoteControl)bindable).ScoreSlider is Slider slider ? (uint)System.Math.Clamp((uint)value, slider.Minimum, slider.Maximum) : value);
        public static readonly BindableProperty AppDictionaryProperty = BindableProperty.Create(nameof(AppDictionary), typeof(AppDictionary), typeof(VoteControl));
        public static readonly BindableProperty SelectedScrollAnswer1Property = BindableProperty.Create(nameof(SelectedScrollAnswer1), typeof(Answer), typeof(VoteControl), defaultBindingMode: BindingMode.TwoWay);
        public static readonly BindableProperty SelectedScrollAnswer2Property = BindableProperty.Create(nameof(SelectedScrollAnswer2), typeof(Answer), typeof(VoteControl), defaultBindingMode: BindingMode.TwoWay);

        private readonly List<SelectableListViewCell> _cells = new List<SelectableListViewCell>();
        private bool _isSettingScoreRange;

        public VoteFrameData VoteData
        {
            get { return (VoteFrameData)GetValue(VoteDataProperty); }
            set { SetValue(VoteDataProperty, value); }
        }

        public ICommand AnswerSelectedCommand
        {
            get { return (ICommand)GetValue(AnswerSelectedCommandProperty); }
            set { SetValue(AnswerSelectedCommandProperty, value); }
        }

        public ICommand CheckInCommand
        {
            get { return (ICommand)GetValue(CheckInCommandProperty); }
            set { SetValue(CheckInCommandProperty, value); }
        }

        public DesignConfig DesignConfig
        {
            get { return (DesignConfig)GetValue(DesignConfigProperty); }
            set { SetValue(DesignConfigProperty, value); }
        }

        public IEnumerable SelectedAnswers
        {
            get { return (IEnumerable)GetValue(SelectedAnswersProperty); }
            set { SetValue(SelectedAnswersProperty, value); }
        }

        public uint ScoreValue
        {
            get { return (uint)GetValue(ScoreValueProperty); }
            set { SetValue(ScoreValueProperty, value); }
        }

        public AppDictionary AppDictionary
        {
            get { return (AppDictionary)GetValue(AppDictionaryProperty); }
            set { SetValue(AppDictionaryProperty, value); }
        }

        public Answer SelectedScrollAnswer1
        {
            get { return (Answer)GetValue(SelectedScrollAnswer1Property); }
            set { SetValue(SelectedScrollAnswer1Property, value); }
        }

        public Answer SelectedScrollAnswer2
        {
            get { return (Answer)GetValue(SelectedScrollAnswer2Property); }
            set { SetValue(SelectedScrollAnswer2Property, value); }
        }

        /// <summary>
        /// Every answer row is built by AnswerCellTemplate; the cells are kept so their IsSelected follows
        /// SelectedAnswers.
        /// </summary>
        private DataTemplate CreateAnswerItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = (SelectableListViewCell)new AnswerCellTemplate { parentValues = new object[] { this } }.LoadDataTemplate();
                _cells.Add(cell);
                cell.BindingContextChanged += (sender, e) => UpdateSelection();
                return cell;
            });
        }

        /// <summary>
        /// A tap selects the answer (several up to AnswerLimit for a multi-select vote, otherwise
        /// only this one) or unselects it, writes SelectedAnswers and runs AnswerSelectedCommand.
        /// </summary>
        private void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var answer = e.Item as Answer;
            if (answer == null || VoteData == null || (AnswerSelectedCommand != null && !AnswerSelectedCommand.CanExecute(answer)))
                return;

            var selected = SelectedAnswers?.OfType<Answer>().ToList() ?? new List<Answer>();
            if (selected.Contains(answer))
                selected.Remove(answer);
            else if (!VoteData.IsMultiSelectAnswer)
                selected = new List<Answer> { answer };
            else if (VoteData.AnswerLimit <= 0 || selected.Count < VoteData.AnswerLimit)
                selected.Add(answer);

            SelectedAnswers = selected;
            AnswerSelectedCommand?.Execute(answer);
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The cells show the selection themselves, so the list's own highlight is cleared.
            if (e.SelectedItem != null)
                ListView.SelectedItem = null;
        }

        /// <summary>
        /// The slider takes the vote's score range only when it is one (a slider's maximum must stay
        /// above its minimum), in the order that keeps it valid at every step. A new vote starts at
        /// its default score and a vote made shows its score, as the view model sets them, so the
        /// value the slider or the score buttons clamp to meanwhile is not taken as the score.
        /// </summary>
        private void SetScoreRange(VoteFrameData voteData)
        {
            if (voteData == null || voteData.MaxScore <= voteData.MinScore)
                return;
            _isSettingScoreRange = true;
            if (voteData.MinScore < ScoreSlider.Maximum)
            {
                ScoreSlider.Minimum = voteData.MinScore;
                ScoreSlider.Maximum = voteData.MaxScore;
            }
            else
            {
                ScoreSlider.Maximum = voteData.MaxScore;
                ScoreSlider.Minimum = voteData.MinScore;
            }
            ScoreButtonsPicker.ItemsSource = voteData.ScoreButtons;
            _isSettingScoreRange = false;
            SelectScoreButton();
        }

        /// <summary>
        /// The score buttons are numbers, the score is unsigned, so the picker is kept in step here
        /// rather than by a binding, which would never find the score among the buttons.
        /// </summary>
        private void SelectScoreButton()
        {
            if (ScoreButtonsPicker != null)
                ScoreButtonsPicker.SelectedItem = (int)ScoreValue;
        }

        private void OnScoreButtonSelected(object sender, System.EventArgs e)
        {
            if (ScoreButtonsPicker.SelectedItem is int score)
                ScoreValue = (uint)score;
        }

        private void UpdateSelection()
        {
            var selected = SelectedAnswers?.OfType<object>().ToList() ?? new List<object>();
            foreach (var cell in _cells)
                cell.IsSelected = cell.BindingContext != null && selected.Contains(cell.BindingContext);
        }
    }
}
