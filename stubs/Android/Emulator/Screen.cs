// Stand-in of the phone's display and touch input: renders the top activity (a Xamarin.Forms page or
// native views), dialogs, alerts and notifications as text with numbered controls, keeps page
// lifecycle (Appearing/Disappearing) and exported renderers/effects going, and runs typed commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;
using Activity = Android.App.Activity;
using Application = Xamarin.Forms.Application;
using AView = Android.Views.View;

namespace Android.Emulator
{
    public sealed partial class AndroidDevice
    {
        private sealed class Control
        {
            public string Line;
            public Action Tap;
            public Action<string> Type;
            public Action<string> Set;
        }

        private sealed class RendererBox { public IVisualElementRenderer Renderer; }

        private List<Control> _controls = new List<Control>();
        private List<Page> _appeared = new List<Page>();
        private readonly ConditionalWeakTable<VisualElement, RendererBox> _renderers = new ConditionalWeakTable<VisualElement, RendererBox>();
        private readonly ConditionalWeakTable<ItemsView, Dictionary<object, View>> _itemViews = new ConditionalWeakTable<ItemsView, Dictionary<object, View>>();
        private string _printed, _pending;
        private DateTime _pendingSince, _firstPending;

        // ---- after each loop turn: lifecycle, render, throttled print ----
        internal void Redraw() => Post(() => { });

        private void AfterTurn()
        {
            if (_stopping) return;
            UpdateLifecycle();
            var text = Render(out var controls);
            _controls = controls;
            _screen = text;
            var now = DateTime.UtcNow;
            if (text == _printed) { _pending = null; return; }
            if (text != _pending) { if (_pending == null) _firstPending = now; _pending = text; _pendingSince = now; }
            if (now - _pendingSince >= TimeSpan.FromMilliseconds(150) || now - _firstPending >= TimeSpan.FromSeconds(1)) { WriteLine(text); _printed = text; _pending = null; }
        }

        private void ShowStartingWindow()
        {
            var text = Render(out _controls);
            _screen = _printed = text;
            _pending = null;
            WriteLine(text);
        }

        private static Application AppOf(Activity a) => (a as FormsApplicationActivity)?.FormsApplication;

        private static List<Page> Chain(Application app)
        {
            var chain = new List<Page>();
            var main = app?.MainPage;
            if (main == null) return chain;
            var modal = main.Navigation.ModalStack;
            for (Page p = modal.Count > 0 ? modal[modal.Count - 1] : main; p != null;)
            {
                chain.Add(p);
                p = p switch
                {
                    NavigationPage n => n.CurrentPage,
                    FlyoutPage f => f.IsPresented ? f.Flyout : f.Detail,
                    MultiPage<Page> mp => mp.CurrentPage,
                    _ => null,
                };
            }
            return chain;
        }

        private void UpdateLifecycle()
        {
            var chain = Chain(AppOf(TopActivity));
            foreach (var p in _appeared.AsEnumerable().Reverse().Where(p => !chain.Contains(p)).ToList()) p.SendDisappearing();
            var old = _appeared;
            _appeared = chain;
            foreach (var p in chain.Where(p => !old.Contains(p))) { EnsureRenderer(p); p.SendAppearing(); }
        }

        // As the platform does for every element it shows: queued page alerts are sent once this is set.
        private static readonly System.Reflection.PropertyInfo PlatformEnabled = typeof(VisualElement).GetProperty("IsPlatformEnabled", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);

        /// <summary>
        /// Only elements with a registered renderer type, or views that carry effects, get a
        /// renderer here, and other elements get none. Xamarin.Forms on Android is different: it
        /// gives every element a renderer and falls back to a default one where none is registered.
        /// </summary>
        private void EnsureRenderer(VisualElement ve)
        {
            if (ve == null || _renderers.TryGetValue(ve, out _)) return;
            PlatformEnabled?.SetValue(ve, true);
            var box = new RendererBox();
            _renderers.Add(ve, box);
            try
            {
                var type = Registrar.Registered.GetHandlerType(ve.GetType());
                var ctx = (Context)TopActivity ?? global::Android.App.Application.Context;
                if (type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type))
                    box.Renderer = (IVisualElementRenderer)(type.GetConstructor(new[] { typeof(Context) }) != null ? Activator.CreateInstance(type, ctx) : Activator.CreateInstance(type, nonPublic: true));
                else if (ve is View && ve.Effects.Count > 0)
                    box.Renderer = new DefaultRenderer(ctx);
                box.Renderer?.SetElement(ve);
            }
            catch (Exception e)
            {
                if (e is System.Reflection.TargetInvocationException t && t.InnerException != null) e = t.InnerException;
                Print($"[renderer] {ve.GetType().Name}: {e.GetType().Name}: {e.Message}");
            }
        }

        private AView NativeOf(VisualElement ve)
        {
            if (!_renderers.TryGetValue(ve, out var box) || box.Renderer == null) return null;
            var r = box.Renderer.View;
            var control = r.GetType().GetProperty("Control")?.GetValue(r) as AView;
            return control ?? r;
        }

        // ---- rendering ----
        private sealed class Ctx
        {
            public readonly StringBuilder Text = new StringBuilder();
            public readonly List<Control> Controls = new List<Control>();
            public void Line(string s) { if (!string.IsNullOrWhiteSpace(s)) Text.AppendLine(s); }
            public void Add(string kind, string text, Action tap = null, Action<string> type = null, Action<string> set = null, bool enabled = true)
            {
                var line = $"({kind}) {text}{(enabled ? "" : " (disabled)")}";
                Controls.Add(new Control { Line = line, Tap = enabled ? tap : null, Type = enabled ? type : null, Set = enabled ? set : null });
                Text.AppendLine($"[{Controls.Count}] {line}");
            }
        }

        private string Render(out List<Control> controls)
        {
            var c = new Ctx();
            try
            {
                var top = TopActivity;
                if (top == null) c.Line(Exited ? "(app closed)" : "(starting)");
                else if (AppOf(top)?.MainPage != null) RenderForms(c, top, AppOf(top));
                else RenderNative(c, top);
                RenderDialogs(c);
            }
            catch (Exception e) { c.Line($"(render error: {e.GetType().Name}: {e.Message})"); }
            controls = c.Controls;
            return "=== " + c.Text.ToString().TrimEnd() + "\n===";
        }

        private static string ActivityTitle(Activity a) => a.Title ?? a.ActivityAttr?.Label ?? "";

        private void RenderNative(Ctx c, Activity a)
        {
            c.Line($"{a.GetType().Name} \"{ActivityTitle(a)}\"");
            if (a.ContentView != null) WalkNative(c, a.ContentView);
        }

        private void WalkNative(Ctx c, AView v)
        {
            if (v.Visibility != Android.Views.ViewStates.Visible) return;
            var d = v.Describe();
            if (v.HasClickOrTouch) c.Add("button", d ?? v.GetType().Name, () => Touch(v));
            else c.Line(d);
            if (v is Android.Views.ViewGroup g) foreach (var child in g.Children.ToList()) WalkNative(c, child);
        }

        private static void Touch(AView v)
        {
            v.DispatchTouchEvent(Android.Views.MotionEvent.Obtain(0, 0, Android.Views.MotionEventActions.Down, v.Width / 2f, v.Height / 2f, 0));
            v.DispatchTouchEvent(Android.Views.MotionEvent.Obtain(0, 0, Android.Views.MotionEventActions.Up, v.Width / 2f, v.Height / 2f, 0));
        }

        private void RenderForms(Ctx c, Activity a, Application app)
        {
            var chain = Chain(app);
            var leaf = chain.Last();
            var nav = chain.OfType<NavigationPage>().LastOrDefault();
            int depth = nav?.Navigation.NavigationStack.Count ?? 1;
            int modals = app.MainPage.Navigation.ModalStack.Count;
            c.Line($"{leaf.GetType().Name} \"{leaf.Title ?? ""}\"{(depth > 1 ? $" (back: {depth - 1})" : "")}{(modals > 0 ? $" (modal {modals})" : "")}{(chain.Any(p => p.IsBusy) ? " (busy)" : "")}");
            if (a.ActionBar.IsShowing && a.ActionBar.DisplayShowCustomEnabled && a.ActionBar.CustomView != null)
            {
                var bar = new Ctx();
                WalkNative(bar, a.ActionBar.CustomView);
                var t = bar.Text.ToString().Trim().Replace("\n", " | ").Replace("\r", "");
                if (t.Length > 0) c.Line("(bar) " + t);
            }
            // The bar colours the navigation page asks for, as the platform paints them on the action bar.
            if (a.ActionBar.IsShowing && nav != null && (nav.BarBackgroundColor != Color.Default || nav.BarTextColor != Color.Default))
                c.Line($"(bar colours) background {nav.BarBackgroundColor.ToHex()}, text {nav.BarTextColor.ToHex()}");
            foreach (var mp in chain.OfType<MultiPage<Page>>())
                foreach (var child in mp.Children.ToList())
                    c.Add("tab", (child.Title ?? child.GetType().Name) + (child == mp.CurrentPage ? " *" : ""), () => mp.CurrentPage = child);
            foreach (var f in chain.OfType<FlyoutPage>()) c.Add("menu", f.IsPresented ? "close menu" : "open menu", () => f.IsPresented = !f.IsPresented);
            foreach (var p in chain.AsEnumerable().Reverse())
                foreach (var ti in p.ToolbarItems.ToList())
                    c.Add("toolbar", ti.Text ?? Src(ti.IconImageSource), () => ((IMenuItemController)ti).Activate(), enabled: ti.IsEnabled);
            if (leaf is ContentPage cp) { if (cp.Content != null) Walk(c, cp.Content, false); }
            else if (!(leaf is NavigationPage || leaf is MultiPage<Page> || leaf is FlyoutPage)) foreach (var e in ((IElementController)leaf).LogicalChildren.ToList()) Walk(c, e, false);
        }

        private static string Src(ImageSource s) => s switch
        {
            null => null,
            FileImageSource f => f.File,
            UriImageSource u => u.Uri?.ToString(),
            FontImageSource fi => "glyph " + fi.Glyph,
            StreamImageSource st when ResourceOf(st.Stream, 0) is string r => r,
            _ => s.GetType().Name,
        };

        // The resource name ImageSource.FromResource keeps inside its stream delegates, if any.
        private static string ResourceOf(Delegate d, int depth)
        {
            if (d?.Target == null || depth > 3) return null;
            foreach (var f in d.Target.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            {
                var v = f.GetValue(d.Target);
                if (v is string r && r.EndsWith(".png", StringComparison.OrdinalIgnoreCase)) return r;
                if (v is Delegate inner && ResourceOf(inner, depth + 1) is string found) return found;
            }
            return null;
        }

        private static string LabelText(Label l) => l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text;

        private static bool Visible(Element e) => !(e is VisualElement ve) || ve.IsVisible;

        // The texts inside an element, for the line of a tappable element or a list item.
        private static string Texts(Element e)
        {
            var parts = new List<string>();
            void Go(Element x)
            {
                if (!Visible(x)) return;
                switch (x)
                {
                    case Label l: parts.Add(LabelText(l)); return;
                    case Button b: parts.Add(b.Text); return;
                    case Entry en: parts.Add(string.IsNullOrEmpty(en.Text) ? en.Placeholder : en.Text); return;
                    case Image i when i.Source != null: parts.Add($"(image {Src(i.Source)})"); return;
                    case ListView _: case ItemsView _: return;
                }
                foreach (var child in ((IElementController)x).LogicalChildren.ToList()) Go(child);
            }
            Go(e);
            return string.Join(" | ", parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Replace("\n", " ").Trim()));
        }

        private void Walk(Ctx c, Element e, bool consumed)
        {
            if (!Visible(e)) return;
            var ve = e as VisualElement;
            EnsureRenderer(ve);
            var taps = (e as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() ?? new List<TapGestureRecognizer>();
            var native = ve == null ? null : NativeOf(ve);
            bool enabled = ve?.IsEnabled ?? true;
            switch (e)
            {
                case Button b: c.Add("button", b.Text ?? Src(b.ImageSource), () => ((IButtonController)b).SendClicked(), enabled: enabled); return;
                case ImageButton ib: c.Add("button", "image " + Src(ib.Source), () => ((IButtonController)ib).SendClicked(), enabled: enabled); return;
                case Entry en:
                    c.Add("entry", $"{en.Placeholder}: \"{(en.IsPassword ? new string('*', (en.Text ?? "").Length) : en.Text)}\"", null, v => { en.Text = v; ((IEntryController)en).SendCompleted(); }, enabled: enabled && !en.IsReadOnly); return;
                case SearchBar sb:
                    c.Add("search", $"{sb.Placeholder}: \"{sb.Text}\"", null, v => { sb.Text = v; ((ISearchBarController)sb).OnSearchButtonPressed(); }, enabled: enabled); return;
                case Editor ed: c.Add("editor", $"{ed.Placeholder}: \"{ed.Text}\"", null, v => { ed.Text = v; ed.SendCompleted(); }, enabled: enabled && !ed.IsReadOnly); return;
                case Switch sw: c.Add("switch", sw.IsToggled ? "on" : "off", () => sw.IsToggled = !sw.IsToggled, set: v => sw.IsToggled = ParseBool(v), enabled: enabled); return;
                case CheckBox cb: c.Add("check", cb.IsChecked ? "on" : "off", () => cb.IsChecked = !cb.IsChecked, set: v => cb.IsChecked = ParseBool(v), enabled: enabled); return;
                case Slider s: c.Add("slider", $"{s.Value.ToString(CultureInfo.InvariantCulture)} [{s.Minimum.ToString(CultureInfo.InvariantCulture)}..{s.Maximum.ToString(CultureInfo.InvariantCulture)}]", null, set: v => { ((ISliderController)s).SendDragStarted(); s.Value = double.Parse(v, CultureInfo.InvariantCulture); ((ISliderController)s).SendDragCompleted(); }, enabled: enabled); return;
                // A tap only steps the value up, and it stops at Maximum. This stub has no
                // step-down button, while the platform stepper has both, so a lower value has to
                // be typed.
                case Stepper st: c.Add("stepper", $"{st.Value.ToString(CultureInfo.InvariantCulture)} [{st.Minimum.ToString(CultureInfo.InvariantCulture)}..{st.Maximum.ToString(CultureInfo.InvariantCulture)}]", () => st.Value = Math.Min(st.Maximum, st.Value + st.Increment), set: v => st.Value = double.Parse(v, CultureInfo.InvariantCulture), enabled: enabled); return;
                case Picker p:
                    var items = (p.ItemsSource?.Cast<object>() ?? p.Items.Cast<object>()).ToList();
                    string ItemText(object o) => p.ItemDisplayBinding != null ? p.Items.ElementAtOrDefault(items.IndexOf(o)) ?? o?.ToString() : o?.ToString();
                    c.Add("picker", $"{p.Title}: {(p.SelectedIndex >= 0 && p.SelectedIndex < items.Count ? ItemText(items[p.SelectedIndex]) : "-")} [{string.Join(" | ", items.Select(ItemText))}]", null,
                        set: v => p.SelectedIndex = int.TryParse(v, out var i) ? i : items.FindIndex(o => string.Equals(ItemText(o), v, StringComparison.OrdinalIgnoreCase)), enabled: enabled); return;
                case DatePicker dp: c.Add("date", dp.Date.ToString("yyyy-MM-dd"), null, set: v => dp.Date = DateTime.Parse(v, CultureInfo.InvariantCulture), enabled: enabled); return;
                case TimePicker tp: c.Add("time", tp.Time.ToString(@"hh\:mm"), null, set: v => tp.Time = TimeSpan.Parse(v, CultureInfo.InvariantCulture), enabled: enabled); return;
                case RefreshView rv: c.Add("pull", "refresh", () => rv.IsRefreshing = true, enabled: enabled); break;
                case ListView lv: RenderListView(c, lv); return;
                case ItemsView iv: RenderItemsView(c, iv); return;
            }
            if (taps.Count > 0 || native?.HasClickOrTouch == true)
            {
                var view = (View)e;
                c.Add("tap", Texts(e) is var t && t.Length > 0 ? t : e.GetType().Name, () =>
                {
                    if (native?.HasClickOrTouch == true) Touch(native);
                    foreach (var g in taps) g.SendTapped(view);
                }, enabled: enabled);
                consumed = true;
            }
            else if (!consumed)
            {
                switch (e)
                {
                    case Label l: c.Line(LabelText(l)); break;
                    case Image i when i.Source != null: c.Line($"(image {Src(i.Source)})"); break;
                    case WebView w: c.Line("(web) " + (w.Source is UrlWebViewSource u ? u.Url : w.Source is HtmlWebViewSource h ? $"html {h.Html?.Length ?? 0} chars" : "")); break;
                    case ActivityIndicator ai when ai.IsRunning: c.Line("(loading)"); break;
                    case ProgressBar pb: c.Line($"(progress {Math.Round(pb.Progress * 100)}%)"); break;
                }
            }
            foreach (var child in ((IElementController)e).LogicalChildren.ToList()) Walk(c, child, consumed);
        }

        private static bool ParseBool(string v) => v.Trim().ToLowerInvariant() switch
        {
            "true" or "on" or "1" or "yes" => true,
            "false" or "off" or "0" or "no" => false,
            _ => throw new FormatException($"not on/off: {v}"),
        };

        private void RenderHeaderFooter(Ctx c, object o, Element owner)
        {
            if (o is View v) Walk(c, v, false); else if (o != null && !(o is DataTemplate)) c.Line(o.ToString());
        }

        /// <summary>
        /// Every row is rendered, in groups or flat. The platform ListView is different: it only
        /// realizes the rows on screen and reuses their cells.
        /// </summary>
        private void RenderListView(Ctx c, ListView lv)
        {
            RenderHeaderFooter(c, lv.Header, lv);
            if (lv.IsRefreshing) c.Line("(refreshing)");
            else if (lv.IsPullToRefreshEnabled) c.Add("pull", "pull to refresh", () => lv.SendRefreshing(), enabled: lv.RefreshAllowed);
            ITemplatedItemsList<Cell> til = lv.TemplatedItems;
            if (lv.IsGroupingEnabled)
            {
                for (int g = 0; g < til.Count; g++)
                {
                    var group = til.GetGroup(g);
                    var head = group.HeaderContent;
                    c.Line("-- " + (head != null ? CellText(head) : group.BindingContext?.ToString()));
                    for (int i = 0; i < group.Count; i++) { int gi = g, ii = i; var cell = group[i]; RenderCell(c, lv, cell, () => lv.NotifyRowTapped(gi, ii, cell)); }
                }
            }
            else
                for (int i = 0; i < til.Count; i++) { int ii = i; var cell = til[i]; RenderCell(c, lv, cell, () => lv.NotifyRowTapped(ii, cell)); }
            RenderHeaderFooter(c, lv.Footer, lv);
        }

        private static string CellText(Cell cell) => cell switch
        {
            TextCell t => string.Join(" | ", new[] { t.Text, t.Detail }.Where(s => !string.IsNullOrEmpty(s))),
            ViewCell v => v.View == null ? "" : Texts(v.View),
            SwitchCell s => s.Text,
            EntryCell e => e.Label,
            _ => cell.BindingContext?.ToString(),
        };

        private void RenderCell(Ctx c, ListView lv, Cell cell, Action tap)
        {
            var selected = lv.SelectedItem != null && Equals(lv.SelectedItem, cell.BindingContext) ? " *" : "";
            switch (cell)
            {
                case SwitchCell s: c.Add("switch", $"{s.Text}: {(s.On ? "on" : "off")}", () => s.On = !s.On, set: v => s.On = ParseBool(v), enabled: s.IsEnabled); return;
                case EntryCell e: c.Add("entry", $"{e.Label} {e.Placeholder}: \"{e.Text}\"", null, v => { e.Text = v; e.SendCompleted(); }, enabled: e.IsEnabled); return;
            }
            c.Add("item", CellText(cell) + selected, tap, enabled: cell.IsEnabled);
            if (cell is ViewCell vc && vc.View != null) foreach (var child in ((IElementController)vc.View).LogicalChildren.ToList()) Walk(c, child, true);
        }

        /// <summary>
        /// Each item's view is built once and kept for as long as the items view lives, and every
        /// item in ItemsSource gets one. The platform's collection is different: it creates views
        /// only for visible items and recycles them as the list scrolls.
        /// </summary>
        private View ItemView(ItemsView iv, object item, DataTemplate template)
        {
            var cache = _itemViews.GetOrCreateValue(iv);
            if (item != null && cache.TryGetValue(item, out var v)) return v;
            if (template is DataTemplateSelector sel) template = sel.SelectTemplate(item, iv);
            var content = template?.CreateContent();
            v = content as View ?? (content as ViewCell)?.View ?? new Label { Text = item?.ToString() };
            v.BindingContext = item;
            iv.AddLogicalChild(v);
            if (item != null) cache[item] = v;
            return v;
        }

        private void RenderItemsView(Ctx c, ItemsView iv)
        {
            if (iv is StructuredItemsView s) RenderHeaderFooter(c, s.Header, iv);
            var items = iv.ItemsSource?.Cast<object>().ToList() ?? new List<object>();
            if (items.Count == 0)
            {
                if (iv.EmptyView is View ev) Walk(c, ev, false); else if (iv.EmptyView != null) c.Line(iv.EmptyView.ToString());
            }
            var grouped = (iv as GroupableItemsView)?.IsGrouped == true;
            foreach (var item in items)
            {
                if (grouped)
                {
                    var gh = (iv as GroupableItemsView).GroupHeaderTemplate;
                    c.Line("-- " + (gh != null ? Texts(ItemView(iv, new GroupKey(item), gh)) : item?.ToString()));
                    foreach (var sub in (item as IEnumerable)?.Cast<object>() ?? Enumerable.Empty<object>()) RenderItem(c, iv, sub);
                }
                else RenderItem(c, iv, item);
            }
            if (iv is StructuredItemsView s2) RenderHeaderFooter(c, s2.Footer, iv);
        }

        private sealed class GroupKey
        {
            public GroupKey(object g) { Group = g; }
            public object Group { get; }
            public override bool Equals(object o) => o is GroupKey k && ReferenceEquals(k.Group, Group);
            public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(Group);
        }

        private void RenderItem(Ctx c, ItemsView iv, object item)
        {
            var view = ItemView(iv, item, iv.ItemTemplate);
            if (!view.IsVisible) return;
            var sel = iv as SelectableItemsView;
            var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
            bool selectable = sel != null && sel.SelectionMode != SelectionMode.None;
            bool isSelected = sel != null && (Equals(sel.SelectedItem, item) || (sel.SelectionMode == SelectionMode.Multiple && sel.SelectedItems.Contains(item)));
            var text = Texts(view) + (isSelected ? " *" : "");
            if (selectable || taps.Count > 0)
                c.Add("item", text, () =>
                {
                    if (selectable && sel.SelectionMode == SelectionMode.Single) sel.SelectedItem = item;
                    else if (selectable) { var list = sel.SelectedItems.ToList(); if (!list.Remove(item)) list.Add(item); sel.UpdateSelectedItems(list); }
                    foreach (var g in taps) g.SendTapped(view);
                }, enabled: view.IsEnabled);
            else c.Line(text);
            foreach (var child in ((IElementController)view).LogicalChildren.ToList()) Walk(c, child, true);
        }

        private void RenderDialogs(Ctx c)
        {
            foreach (var d in Dialogs())
            {
                c.Line($"--- dialog: {d.Title}");
                c.Line(d.Message);
                for (int i = 0; i < d.Buttons.Count; i++) { int ii = i; c.Add("dialog", d.Buttons[i].Key, () => d.Click(ii)); }
            }
            List<object> alerts;
            lock (_alerts) { _alerts.RemoveAll(Answered); alerts = _alerts.ToList(); }
            foreach (var a in alerts)
            {
                switch (a)
                {
                    case AlertArguments al:
                        c.Line($"--- alert: {al.Title}");
                        c.Line(al.Message);
                        if (al.Accept != null) c.Add("alert", al.Accept, () => Answer(a, () => al.SetResult(true)));
                        if (al.Cancel != null) c.Add("alert", al.Cancel, () => Answer(a, () => al.SetResult(false)));
                        break;
                    case ActionSheetArguments sh:
                        c.Line($"--- choose: {sh.Title}");
                        foreach (var b in new[] { sh.Destruction }.Concat(sh.Buttons ?? Enumerable.Empty<string>()).Concat(new[] { sh.Cancel }).Where(b => b != null))
                            c.Add("choice", b, () => Answer(a, () => sh.SetResult(b)));
                        break;
                    case PromptArguments pr:
                        c.Line($"--- prompt: {pr.Title}");
                        c.Line(pr.Message);
                        _promptValues.TryGetValue(pr, out var value);
                        value ??= pr.InitialValue ?? "";
                        c.Add("entry", $"{pr.Placeholder}: \"{value}\"", null, v => _promptValues[pr] = v);
                        c.Add("alert", pr.Accept ?? "OK", () => Answer(a, () => pr.SetResult(value)));
                        c.Add("alert", pr.Cancel ?? "Cancel", () => Answer(a, () => pr.SetResult(null)));
                        break;
                }
            }
            List<KeyValuePair<int, Notification>> posted;
            lock (Notifications) posted = Notifications.Posted.ToList();
            foreach (var n in posted) c.Add("notification", $"{n.Value.Title}: {n.Value.Text}", () => OpenNotification(n.Key));
        }

        private readonly Dictionary<PromptArguments, string> _promptValues = new Dictionary<PromptArguments, string>();

        private List<AlertDialog> Dialogs() { lock (_dialogs) return _dialogs.OfType<AlertDialog>().Where(d => d.IsShowing).ToList(); }

        private static bool Answered(object a) => a switch
        {
            AlertArguments al => al.Result.Task.IsCompleted,
            ActionSheetArguments sh => sh.Result.Task.IsCompleted,
            PromptArguments pr => pr.Result.Task.IsCompleted,
            _ => true,
        };

        private void Answer(object alert, Action setResult)
        {
            lock (_alerts) _alerts.Remove(alert);
            setResult();
        }

        private void OpenNotification(int id)
        {
            Notification n;
            lock (Notifications) { n = Notifications.Posted.FirstOrDefault(p => p.Key == id).Value; if (n?.AutoCancel == true) Notifications.Posted.RemoveAll(p => p.Key == id); }
            if (n == null) throw new InvalidOperationException("no such notification");
            Print($"[device] open notification {n.Title}: {n.Text}");
            n.ContentIntent?.Send();
        }
    }
}
