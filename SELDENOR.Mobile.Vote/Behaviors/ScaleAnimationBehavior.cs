/*
 * Drives a named scale animation on the attached view from a bindable flag. Update runs on attach
 * and on every change of IsAnimationRunning. It aborts any running pulse first, then either resets
 * the view's scale to 1 or commits a new pulse. Aborting first stops two pulses from competing for
 * the same view. Scale and IsIndeterminate are plain properties, so changing them has no effect
 * until the next Update.
 */
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Behaviors
{
    /// <summary>
    /// Pulses the view up to Scale and back while IsAnimationRunning is true; with
    /// IsIndeterminate it repeats until IsAnimationRunning turns false, otherwise it pulses once.
    /// </summary>
    public class ScaleAnimationBehavior : Behavior<View>
    {
        /// <summary>
        /// The callback fires only when the value really changes, and Update ignores it until a
        /// view is attached.
        /// </summary>
        public static readonly BindableProperty IsAnimationRunningProperty = BindableProperty.Create(nameof(IsAnimationRunning), typeof(bool), typeof(ScaleAnimationBehavior), false,
            propertyChanged: (bindable, oldValue, newValue) => ((ScaleAnimationBehavior)bindable).Update());

        /// <summary>
        /// Commit and abort use this one name, so aborting by it stops whichever pulse was
        /// committed last.
        /// </summary>
        private const string AnimationName = "ScaleAnimation";
        private View _view;

        public bool IsAnimationRunning
        {
            get { return (bool)GetValue(IsAnimationRunningProperty); }
            set { SetValue(IsAnimationRunningProperty, value); }
        }

        /// <summary>
        /// The peak scale of each pulse; with the default of 1.1 the view grows by a tenth and then
        /// returns to normal.
        /// </summary>
        public double Scale { get; set; } = 1.1;

        public bool IsIndeterminate { get; set; }

        protected override void OnAttachedTo(View bindable)
        {
            base.OnAttachedTo(bindable);
            _view = bindable;
            // Copying the view's context lets IsAnimationRunning be bound to the page's view
            // model.
            BindingContext = bindable.BindingContext;
            bindable.BindingContextChanged += OnViewBindingContextChanged;
            // Runs once on attach, so a flag that is already true starts the pulse right away.
            Update();
        }

        protected override void OnDetachingFrom(View bindable)
        {
            bindable.BindingContextChanged -= OnViewBindingContextChanged;
            bindable.AbortAnimation(AnimationName);
            _view = null;
            base.OnDetachingFrom(bindable);
        }

        private void OnViewBindingContextChanged(object sender, System.EventArgs e)
        {
            BindingContext = _view?.BindingContext;
        }

        private void Update()
        {
            // Property changes made before attach or after detach arrive here with no view and do
            // nothing.
            if (_view == null)
                return;
            _view.AbortAnimation(AnimationName);
            if (!IsAnimationRunning)
            {
                // Undoes any partial scale left by the aborted pulse.
                _view.Scale = 1;
                return;
            }
            // The first half of each pulse grows the view from 1 to Scale and the second half
            // shrinks it back; with a length of 800 ms, each half takes 400 ms.
            var pulse = new Animation
            {
                { 0, 0.5, new Animation(v => _view.Scale = v, 1, Scale) },
                { 0.5, 1, new Animation(v => _view.Scale = v, Scale, 1) }
            };
            // The repeat callback reads both flags again at the end of each 800 ms cycle, so with
            // IsIndeterminate false the view pulses only once.
            pulse.Commit(_view, AnimationName, length: 800, repeat: () => IsIndeterminate && IsAnimationRunning);
        }
    }
}
