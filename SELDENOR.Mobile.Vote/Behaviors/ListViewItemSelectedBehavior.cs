/*
 * Lets selecting an item in a ListView run a bindable command. Attaching stores the list, copies
 * its binding context and subscribes to BindingContextChanged and ItemSelected. Detaching removes
 * both handlers and clears the stored list. The behaviour's BindingContext follows the list's
 * context, so bindings on Command and CommandParameter resolve against the page's view model.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Behaviors
{
    /// <summary>
    /// Runs Command with CommandParameter (usually the list's SelectedItem) when an item is
    /// selected, then clears the selection so the same item can be chosen again.
    /// </summary>
    public class ListViewItemSelectedBehavior : Behavior<ListView>
    {
        /// <summary>
        /// These are bindable so XAML can bind them; both default to null.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ListViewItemSelectedBehavior));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ListViewItemSelectedBehavior));

        /// <summary>
        /// Holds the list this behaviour is attached to; it is read when the list's context changes
        /// and set to null on detach.
        /// </summary>
        private ListView _listView;

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        protected override void OnAttachedTo(ListView bindable)
        {
            base.OnAttachedTo(bindable);
            _listView = bindable;
            // The behaviour's bindings (Source={x:Reference ...}) need a binding context to run.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnListBindingContextChanged;
            bindable.ItemSelected += OnItemSelected;
        }

        protected override void OnDetachingFrom(ListView bindable)
        {
            bindable.BindingContextChanged -= OnListBindingContextChanged;
            bindable.ItemSelected -= OnItemSelected;
            _listView = null;
            base.OnDetachingFrom(bindable);
        }

        /// <summary>
        /// Copies the list's new context; once _listView is null, the context becomes null too.
        /// </summary>
        private void OnListBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = _listView?.BindingContext;
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below raises ItemSelected a second time with a null item; this
            // return stops that second event from running the command.
            if (e.SelectedItem == null)
                return;
            // A bound CommandParameter takes priority; when it is null, the selected item itself
            // is passed, so leaving it unbound hands over the tapped row.
            var parameter = CommandParameter ?? e.SelectedItem;
            // CanExecute is checked with the same parameter that Execute receives; when Command is
            // null, the code goes straight to clearing the selection.
            if (Command != null && Command.CanExecute(parameter))
                Command.Execute(parameter);
            ((ListView)sender).SelectedItem = null;
        }
    }
}
