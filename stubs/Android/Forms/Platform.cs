// Stand-in of Xamarin.Forms.Platform.Android (Forms.Init, FormsApplicationActivity, renderers, effects,
// extensions) and of Xamarin.Forms.ExportRendererAttribute, on the Android stand-in; pages are shown by
// the AndroidDevice's text screen instead of native views.
using System;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Emulator;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
        public ExportRendererAttribute(Type handler, Type target, Type[] supportedVisuals) : base(handler, target, supportedVisuals) { }
    }

    public static class Forms
    {
        private static Context _context;
        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Context Context => _context;
        public static bool IsInitialized { get; private set; }
        internal static string[] Flags { get; private set; } = new string[0];

        private static bool _flagsSet;

        // As Xamarin.Forms: flags already set are kept when a later OnCreate sets them again.
        public static void SetFlags(params string[] flags)
        {
            if (_flagsSet) return;
            if (IsInitialized) throw new InvalidOperationException("SetFlags must be called before Init");
            Flags = flags ?? new string[0];
            _flagsSet = true;
        }

        public static void Init(Context activity, Bundle bundle)
        {
            _context = activity;
            if (IsInitialized) return;
            AndroidPlatformServices.LoadAppAssemblies();
            Device.PlatformServices = new AndroidPlatformServices();
            Device.Info = new AndroidDeviceInfo();
            // The idiom is always Phone in this stub, unlike Xamarin.Forms, which picks Tablet
            // when the screen's smallest width is large enough.
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlags(Flags);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }

        internal static void Reset() { _context = null; IsInitialized = false; Flags = new string[0]; _flagsSet = false; }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsApplicationActivity : global::Android.App.Activity
    {
        private Application _application;
        internal Application FormsApplication => _application;

        protected override void OnCreate(Bundle savedInstanceState) => base.OnCreate(savedInstanceState);

        protected void LoadApplication(Application application)
        {
            _application = application ?? throw new ArgumentNullException(nameof(application));
            Application.SetCurrentApplication(application);
            AndroidDevice.Current?.Redraw();
        }

        // As Xamarin.Forms: the first start starts the app, later starts resume it, stop puts it to sleep.
        protected override void OnResume()
        {
            base.OnResume();
            if (_application == null) return;
            if (!_started) { _started = true; _application.SendStart(); } else if (_sleeping) { _sleeping = false; _application.SendResume(); }
        }
        protected override void OnStop() { base.OnStop(); if (_application != null && _started && !_sleeping) { _sleeping = true; _application.SendSleep(); } }
        private bool _started, _sleeping;

        protected override void OnActivityResult(int requestCode, global::Android.App.Result resultCode, Intent data) => base.OnActivityResult(requestCode, resultCode, data);

        public override void OnBackPressed()
        {
            if (_application?.MainPage?.SendBackButtonPressed() == true) return;
            base.OnBackPressed();
        }
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement) : base(oldElement, newElement) { }
    }

    public interface IVisualElementRenderer : IDisposable
    {
        VisualElement Element { get; }
        AView View { get; }
        void SetElement(VisualElement element);
        event EventHandler<VisualElementChangedEventArgs> ElementChanged;
    }

    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, AView> { }

    public class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer, IEffectControlProvider where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context) : base(context) { }
        [Obsolete("This constructor is obsolete as of version 2.5. Please use VisualElementRenderer(Context) instead.")]
        protected VisualElementRenderer() : base(Forms.Context) { }

        public TElement Element { get; private set; }
        VisualElement IVisualElementRenderer.Element => Element;
        public AView View => this;
        public event EventHandler<VisualElementChangedEventArgs> ElementChanged;
        public event EventHandler<ElementChangedEventArgs<TElement>> ElementChangedTyped;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TElement)element);

        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null) element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
            if (element != null) ((IElementController)element).EffectControlProvider = this;
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
            ElementChanged?.Invoke(this, new VisualElementChangedEventArgs(e.OldElement, e.NewElement));
            ElementChangedTyped?.Invoke(this, e);
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        void IEffectControlProvider.RegisterEffect(Effect effect)
        {
            if (effect is PlatformEffect platformEffect) OnRegisterEffect(platformEffect);
        }

        protected virtual void OnRegisterEffect(PlatformEffect effect)
        {
            effect.SetContainer(this);
            effect.SetControl(NativeView);
        }

        internal virtual AView NativeView => this;
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView> where TView : View where TNativeView : AView
    {
        protected ViewRenderer(Context context) : base(context) { }
        [Obsolete("This constructor is obsolete as of version 2.5. Please use ViewRenderer(Context) instead.")]
        protected ViewRenderer() : base(Forms.Context) { }

        public TNativeView Control { get; private set; }
        internal override AView NativeView => (AView)Control ?? this;

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null) RemoveView(Control);
            Control = control;
            if (control != null) AddView(control);
        }
    }

    public class ViewRenderer : ViewRenderer<View, AView>
    {
        public ViewRenderer(Context context) : base(context) { }
        [Obsolete] public ViewRenderer() { }
    }

    public class ImageRenderer : ViewRenderer<Image, global::Android.Widget.ImageView>
    {
        public ImageRenderer(Context context) : base(context) { }
        [Obsolete("This constructor is obsolete as of version 2.5. Please use ImageRenderer(Context) instead.")]
        public ImageRenderer() { }
        protected override void OnElementChanged(ElementChangedEventArgs<Image> e)
        {
            base.OnElementChanged(e);
            // Only the ImageView is created here. The element's Source is never loaded into it,
            // and later changes to Source are ignored. In Xamarin.Forms, this renderer loads and
            // updates the image.
            if (e.NewElement != null && Control == null) SetNativeControl(new global::Android.Widget.ImageView(Context));
        }
    }

    public class PageRenderer : VisualElementRenderer<Page>
    {
        public PageRenderer(Context context) : base(context) { }
        [Obsolete("This constructor is obsolete as of version 2.5. Please use PageRenderer(Context) instead.")]
        public PageRenderer() { }
    }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        public WebViewRenderer(Context context) : base(context) { }
        [Obsolete("This constructor is obsolete as of version 2.5. Please use WebViewRenderer(Context) instead.")]
        public WebViewRenderer() { }

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null) return;
            if (Control == null) SetNativeControl(new global::Android.Webkit.WebView(Context));
            Load();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == WebView.SourceProperty.PropertyName) Load();
        }

        private void Load()
        {
            switch (Element?.Source)
            {
                case UrlWebViewSource u: Control.LoadUrl(u.Url); break;
                case HtmlWebViewSource h: Control.LoadDataWithBaseURL(h.BaseUrl, h.Html, "text/html", "UTF-8", null); break;
            }
        }
    }

    // What the device uses for an element that has effects but no exported renderer.
    internal sealed class DefaultRenderer : ViewRenderer<View, AView>
    {
        public DefaultRenderer(Context context) : base(context) { }
        protected override void OnElementChanged(ElementChangedEventArgs<View> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement == null || Control != null) return;
            SetNativeControl(e.NewElement switch
            {
                Slider _ => new global::Android.Widget.SeekBar(Context),
                Image _ => new global::Android.Widget.ImageView(Context),
                WebView _ => new global::Android.Webkit.WebView(Context),
                Label _ => new global::Android.Widget.TextView(Context),
                Button _ => new global::Android.Widget.Button(Context),
                Entry _ => new global::Android.Widget.EditText(Context),
                Layout _ => new global::Android.Views.ViewGroup(Context),
                _ => new AView(Context),
            });
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color self) =>
            self.IsDefault ? global::Android.Graphics.Color.Black : new global::Android.Graphics.Color((int)(255 * self.R), (int)(255 * self.G), (int)(255 * self.B), (int)(255 * self.A));
        public static global::Android.Graphics.Color ToAndroid(this Color self, global::Android.Graphics.Color defaultColor) => self.IsDefault ? defaultColor : self.ToAndroid();
        public static Color ToColor(this global::Android.Graphics.Color color) => Color.FromRgba(color.R, color.G, color.B, color.A);
    }

    public static class ViewExtensions
    {
        public static void RemoveFromParent(this AView view) => view?.Parent?.RemoveView(view);
    }
}
