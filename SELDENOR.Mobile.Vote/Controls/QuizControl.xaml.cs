/*
 * Shows a quiz's answers in a list and keeps each answer's stake within the player's credit.
 * Changes to Data, Answers and AvailableCredit all lead to SetStakeLimits, which writes the
 * unplaced credit onto Data and the per-answer maximum onto each Answer. Data's open state also
 * picks the answer list's cell template. Slider moves go through Handle_ValueChanged, which sets
 * the stake and then reruns SetStakeLimits so the unplaced credit stays current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using SELDENOR.Mobile.Core.Models.SignalR;
using SELDENOR.Mobile.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Answer = SELDENOR.Mobile.Core.Models.SignalR.Answer;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Views;
using SELDENOR.Mobile.Core.Models;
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
        /// <summary>
        /// ChartData's change handler is empty, so a new value is only stored and triggers nothing
        /// in this class.
        /// </summary>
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
        /// IsAnswerLimit has no change handler; setting it only stores the value.
        /// </summary>
        public static readonly BindableProperty IsAnswerLimitProperty = BindableProperty.Create(nameof(IsAnswerLimit),
                typeof(bool), typeof(QuizControl), defaultValue: false, defaultBindingMode: BindingMode.TwoWay);
        #endregion

        #region BindableProperty Events
        /// <summary>
        /// An open quiz gets the editable rows (slider and doors), any other state the read-only
        /// rows.
        /// </summary>
        private static void OnDataChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is QuizControl control))
                return;

            var data = (QuizFrameData)newValue;
            // A new DataTemplate is built on every Data change, and a null Data gets the same
            // template as a closed quiz.
            control.AnswersView.ItemTemplate = data != null && data.IsQuizOpen
                ? new DataTemplate(control.CreateQuizItemCell)
                : new DataTemplate(() => new MessageCellTemplate(control).LoadDataTemplate());
            // Limits are recomputed here because the open state decides whether placed stakes are
            // subtracted from the credit.
            control.SetStakeLimits();
        }

        private static void OnChartDataChanged(BindableObject bindable, object oldValue, object newValue) { }
        /// <summary>
        /// The direct cast holds because these callbacks are registered only on properties owned by
        /// QuizControl.
        /// </summary>
        private static void OnAnswersChanged(BindableObject bindable, object oldValue, object newValue) => ((QuizControl)bindable).SetStakeLimits();
        private static void OnAvailableCreditChanged(BindableObject bindable, object oldValue, object newValue) => ((QuizControl)bindable).SetStakeLimits();

        /// <summary>
        /// Stakes are shares of the credit the player has in the game, as in the standalone game:
        /// while the quiz is open, the quiz's available credit is the rest not yet placed on a door,
        /// which caps a door tap and a slider.
        /// </summary>
        private void SetStakeLimits()
        {
            // A null Answers counts as no stakes, so the sum below is zero and every answer loop
            // is skipped.
            var answers = Answers ?? Enumerable.Empty<Answer>();
            if (Data != null)
                Data.AvailableCredit = Data.IsQuizOpen && AvailableCredit != null
                    ? (uint)Math.Max(0L, AvailableCredit.Value - answers.Sum(a => (long)a.Credit))
                    : AvailableCredit;
            // Each answer's maximum is the full credit, not the unplaced rest. That rest is
            // applied as a cap in Handle_ValueChanged. A null credit makes every maximum 0.
            foreach (var answer in answers)
                answer.AnswerMaxCredit = AvailableCredit ?? 0;
        }
        #endregion

        public QuizControl()
        {
            InitializeComponent();
            // Until Data is set, answers use the read-only template.
            AnswersView.ItemTemplate = new DataTemplate(() => new MessageCellTemplate(this).LoadDataTemplate());
            StatisticsView.ItemTemplate = new DataTemplate(() => new ViewCell { View = (Xamarin.Forms.View)CreateAnswerMessageTemplate() });
        }

        public QuizFrameData Data
        {
            get { return (QuizFrameData)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        public IEnumerable<QuizResult> ChartData
        {
            get { return (IEnumerable<QuizResult>)GetValue(ChartDataProperty); }
            set { SetValue(ChartDataProperty, value); }
        }

        public IEnumerable<Answer> Answers
        {
            get { return (IEnumerable<Answer>)GetValue(AnswersProperty); }
            set { SetValue(AnswersProperty, value); }
        }

        public uint? AvailableCredit
        {
            get { return (uint?)GetValue(AvailableCreditProperty); }
            set { SetValue(AvailableCreditProperty, value); }
        }

        public bool IsAnswerLimit
        {
            get { return (bool)GetValue(IsAnswerLimitProperty); }
            set { SetValue(IsAnswerLimitProperty, value); }
        }

        /// <summary>
        /// CreditPercentValue is read-only, so the slider sets the stake here: its percent of the
        /// answer's maximum credit, at most what is still unplaced. Every stake change (slider or
        /// door tap) leaves the unplaced rest as the quiz's available credit.
        /// </summary>
        void Handle_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if ((sender as BindableObject)?.BindingContext is Answer answer && Data != null)
            {
                // When the slider value already equals the answer's current percent, the stake is
                // left unchanged. Example: maximum 200 and slider 25 give Round(50) = 50. With a
                // current stake of 10 and 20 unplaced, the cap is 30, so the stake becomes 30.
                // Math.Round here rounds midpoints to even.
                if (e.NewValue != answer.CreditPercentValue)
                    answer.Credit = (uint)Math.Min(Math.Round(e.NewValue / 100 * answer.AnswerMaxCredit), answer.Credit + (Data.AvailableCredit ?? 0));
                // This runs even when the stake was not changed, so Data.AvailableCredit is
                // refreshed on every slider event.
                SetStakeLimits();
            }
        }
    }
}
