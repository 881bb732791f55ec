/*
 * Places an Image under a centred Label and sends taps to Command with CommandParameter. The
 * enabled state follows Command.CanExecute: UpdateState runs again when Command, CommandParameter,
 * Source or SourceDisabled changes, and whenever the current command raises CanExecuteChanged,
 * because OnCommandChanged moves the handler from the old command to the new one. UpdateState
 * writes IsEnabled, so a value set from outside is overwritten at the next update.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Controls
{
    /// <summary>
    /// A button drawn as an image with a text on it. While Command cannot run, it shows
    /// SourceDisabled and ignores taps.
    /// </summary>
    public class ImageButton : ContentView
    {
        /// <summary>
        /// Both the old and the new command are passed along so the CanExecuteChanged subscription
        /// can be moved from one to the other.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ImageButton),
            propertyChanged: (bindable, oldValue, newValue) => ((ImageButton)bindable).OnCommandChanged((ICommand)oldValue, (ICommand)newValue));
        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(ImageButton),
            propertyChanged: (bindable, oldValue, newValue) => ((ImageButton)bindable).UpdateState());
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(ImageButton),
            propertyChanged: (bindable, oldValue, newValue) => ((ImageButton)bindable).UpdateState());
        public static readonly BindableProperty SourceDisabledProperty = BindableProperty.Create(nameof(SourceDisabled), typeof(ImageSource), typeof(ImageButton),
            propertyChanged: (bindable, oldValue, newValue) => ((ImageButton)bindable).UpdateState());
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ImageButton));
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(ImageButton), Color.Default);

        /// <summary>
        /// The only picture shown; UpdateState chooses its Source, which is never bound to Source
        /// directly.
        /// </summary>
        private readonly Image _image = new Image { Aspect = Aspect.AspectFit };

        public ImageButton()
        {
            var label = new Label { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            // Text and TextColor reach the label through bindings to this control, so they need no
            // change handler of their own.
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            // Both children share the Grid's single cell, and the label, added second, is drawn
            // over the image.
            Content = new Grid { Children = { _image, label } };
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() =>
            {
                // Checked again at tap time, so a tap does nothing while the button is disabled or
                // CanExecute is false.
                if (IsEnabled && Command != null && Command.CanExecute(CommandParameter))
                    Command.Execute(CommandParameter);
            }) });
        }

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

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public ImageSource SourceDisabled
        {
            get { return (ImageSource)GetValue(SourceDisabledProperty); }
            set { SetValue(SourceDisabledProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        private void OnCommandChanged(ICommand oldCommand, ICommand newCommand)
        {
            // Unsubscribing stops a replaced command from still switching this button's state.
            if (oldCommand != null)
                oldCommand.CanExecuteChanged -= OnCanExecuteChanged;
            if (newCommand != null)
                newCommand.CanExecuteChanged += OnCanExecuteChanged;
            UpdateState();
        }

        private void OnCanExecuteChanged(object sender, EventArgs e) => UpdateState();

        private void UpdateState()
        {
            // With no command the button counts as enabled, so it shows Source, though a tap does
            // nothing.
            var enabled = Command == null || Command.CanExecute(CommandParameter);
            IsEnabled = enabled;
            // When the button is disabled and SourceDisabled is null, Source is shown; for
            // example, CanExecute false with no SourceDisabled gives Source.
            _image.Source = enabled || SourceDisabled == null ? Source : SourceDisabled;
        }
    }
}
