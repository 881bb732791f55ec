/*
 * Builds a horizontal strip inside a ScrollView, where BindableLayout creates one tappable Grid
 * per item of GalleryItemsSource. _activeIndex marks the active item: replacing the source resets
 * it to 0 and reports that item at once, and an optional timer advances it with wraparound,
 * scrolls to that child and reports again. The timer keeps itself alive only while
 * IsAutomaticScrollEnabled stays true, and _timerRunning stops a second timer from starting while
 * one is still scheduled.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Controls
{
    /// <summary>
    /// The gallery strip: every item (picture and text) side by side, a tap runs Command with the
    /// item. While IsAutomaticScrollEnabled is on, it moves to the next item every few seconds;
    /// each item that becomes the active one goes to ActiveItemChangedCommand.
    /// </summary>
    public class GalleryControl : ContentView
    {
        public static readonly BindableProperty GalleryItemsSourceProperty = BindableProperty.Create(nameof(GalleryItemsSource), typeof(IEnumerable), typeof(GalleryControl),
            propertyChanged: (bindable, oldValue, newValue) => ((GalleryControl)bindable).OnItemsChanged());
        public static readonly BindableProperty ItemBackgroundColorProperty = BindableProperty.Create(nameof(ItemBackgroundColor), typeof(Color), typeof(GalleryControl), Color.Default);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(GalleryControl), Color.Default);
        public static readonly BindableProperty ThumbBackgroundColorProperty = BindableProperty.Create(nameof(ThumbBackgroundColor), typeof(Color), typeof(GalleryControl), Color.Default);
        public static readonly BindableProperty ActiveItemChangedCommandProperty = BindableProperty.Create(nameof(ActiveItemChangedCommand), typeof(ICommand), typeof(GalleryControl));
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(GalleryControl));
        public static readonly BindableProperty IsAutomaticScrollEnabledProperty = BindableProperty.Create(nameof(IsAutomaticScrollEnabled), typeof(bool), typeof(GalleryControl), false,
            propertyChanged: (bindable, oldValue, newValue) => ((GalleryControl)bindable).OnAutomaticScrollChanged((bool)newValue));

        /// <summary>
        /// The first automatic move comes one full interval after the timer starts, not at once.
        /// </summary>
        private static readonly TimeSpan ScrollInterval = TimeSpan.FromSeconds(5);
        /// <summary>
        /// BindableLayout fills this with one Grid per source item in source order; the timer
        /// relies on that to map _activeIndex to a child.
        /// </summary>
        private readonly StackLayout _items = new StackLayout { Orientation = StackOrientation.Horizontal };
        private readonly ScrollView _scrollView;
        /// <summary>
        /// Position in GalleryItemsSource of the item last reported; reset to 0 whenever the source
        /// is replaced.
        /// </summary>
        private int _activeIndex;
        /// <summary>
        /// True from the moment a timer is scheduled until its callback returns false, so toggling
        /// the flag on repeatedly cannot stack timers.
        /// </summary>
        private bool _timerRunning;

        public GalleryControl()
        {
            // CreateItem runs once per item, and BindableLayout gives each returned Grid that item
            // as its BindingContext.
            BindableLayout.SetItemTemplate(_items, new DataTemplate(CreateItem));
            _scrollView = new ScrollView { Orientation = ScrollOrientation.Horizontal, Content = _items };
            Content = _scrollView;
        }

        public IEnumerable GalleryItemsSource
        {
            get { return (IEnumerable)GetValue(GalleryItemsSourceProperty); }
            set { SetValue(GalleryItemsSourceProperty, value); }
        }

        public Color ItemBackgroundColor
        {
            get { return (Color)GetValue(ItemBackgroundColorProperty); }
            set { SetValue(ItemBackgroundColorProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public Color ThumbBackgroundColor
        {
            get { return (Color)GetValue(ThumbBackgroundColorProperty); }
            set { SetValue(ThumbBackgroundColorProperty, value); }
        }

        public ICommand ActiveItemChangedCommand
        {
            get { return (ICommand)GetValue(ActiveItemChangedCommandProperty); }
            set { SetValue(ActiveItemChangedCommandProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public bool IsAutomaticScrollEnabled
        {
            get { return (bool)GetValue(IsAutomaticScrollEnabledProperty); }
            set { SetValue(IsAutomaticScrollEnabledProperty, value); }
        }

        private object CreateItem()
        {
            var picture = new CachedImage { Aspect = Aspect.AspectFill, VerticalOptions = LayoutOptions.FillAndExpand };
            // ThumbnailUrl and Text are resolved against the item, so items need those members or
            // the picture and label stay empty.
            picture.SetBinding(CachedImage.ImageUrlProperty, "ThumbnailUrl");
            // The colours bind to this control, not to the item, so changing them restyles every
            // existing item without rebuilding it.
            picture.SetBinding(BackgroundColorProperty, new Binding(nameof(ThumbBackgroundColor), source: this));
            var text = new Label { LineBreakMode = LineBreakMode.TailTruncation, Margin = new Thickness(6) };
            text.SetBinding(Label.TextProperty, "Text");
            text.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            text.SetBinding(BackgroundColorProperty, new Binding(nameof(ItemBackgroundColor), source: this));
            // Each item is 320 wide; the picture row takes the height the label row, sized to its
            // text, leaves over.
            var item = new Grid { WidthRequest = 320, RowDefinitions = { new RowDefinition(), new RowDefinition { Height = GridLength.Auto } } };
            item.Children.Add(picture, 0, 0);
            item.Children.Add(text, 0, 1);
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                // The sender is the Grid, whose BindingContext is the tapped item; that item is
                // both the CanExecute argument and the Execute parameter.
                var element = ((View)sender).BindingContext;
                if (Command != null && Command.CanExecute(element))
                    Command.Execute(element);
            };
            item.GestureRecognizers.Add(tap);
            return item;
        }

        private void OnItemsChanged()
        {
            // Replacing the source re-creates the children, so the old index no longer means
            // anything, hence the reset.
            BindableLayout.SetItemsSource(_items, GalleryItemsSource);
            _activeIndex = 0;
            // The first item is reported straight away; a null or empty source reports nothing,
            // because ElementAtOrDefault then gives null.
            ReportActiveItem();
        }

        private void OnAutomaticScrollChanged(bool enabled)
        {
            // Turning the flag off does nothing here: a running timer sees it on its next tick and
            // stops. Turning it back on before that tick is ignored, and the pending timer simply
            // carries on.
            if (!enabled || _timerRunning)
                return;
            _timerRunning = true;
            Device.StartTimer(ScrollInterval, () =>
            {
                // The count is taken again on every tick by enumerating the source, so a source
                // that grows or shrinks is followed.
                var count = GalleryItemsSource?.Cast<object>().Count() ?? 0;
                if (IsAutomaticScrollEnabled && count > 1)
                {
                    // Wraps around: with 3 items the index goes 0, 1, 2, 0. With one item or none
                    // it never moves.
                    _activeIndex = (_activeIndex + 1) % count;
                    // If the children lag behind the source, the scroll is skipped, but the item
                    // is still reported.
                    if (_activeIndex < _items.Children.Count)
                        _scrollView.ScrollToAsync(_items.Children[_activeIndex], ScrollToPosition.Start, true);
                    ReportActiveItem();
                }
                // Returning false ends the Device timer; storing the same value lets a later
                // enable start a fresh timer.
                return _timerRunning = IsAutomaticScrollEnabled;
            });
        }

        private void ReportActiveItem()
        {
            // ElementAtOrDefault gives null past the end, so a stale index or a null item reports
            // nothing.
            var active = GalleryItemsSource?.Cast<object>().ElementAtOrDefault(_activeIndex);
            if (active != null && ActiveItemChangedCommand != null && ActiveItemChangedCommand.CanExecute(active))
                ActiveItemChangedCommand.Execute(active);
        }
    }
}
