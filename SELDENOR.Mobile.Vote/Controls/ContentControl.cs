/*
 * Turns a DataTemplate into the shown Content. Setting ContentTemplate rebuilds at once, while a
 * change of BindingContext rebuilds only when the template is a selector, because the choice of
 * template depends on that context.
 */
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Controls
{
    /// <summary>
    /// Shows the content its ContentTemplate creates; the content takes this control's
    /// BindingContext. A DataTemplateSelector is asked with the BindingContext.
    /// </summary>
    public class ContentControl : ContentView
    {
        public static readonly BindableProperty ContentTemplateProperty = BindableProperty.Create(nameof(ContentTemplate), typeof(DataTemplate), typeof(ContentControl),
            propertyChanged: (bindable, oldValue, newValue) => ((ContentControl)bindable).Build());

        public DataTemplate ContentTemplate
        {
            get { return (DataTemplate)GetValue(ContentTemplateProperty); }
            set { SetValue(ContentTemplateProperty, value); }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (ContentTemplate is DataTemplateSelector)
                Build();
        }

        private void Build()
        {
            // A selector picks from the current BindingContext; if it, or ContentTemplate itself,
            // gives null, Content becomes null and nothing is shown.
            var template = ContentTemplate is DataTemplateSelector selector ? selector.SelectTemplate(BindingContext, this) : ContentTemplate;
            var content = template?.CreateContent();
            // A template may produce a ViewCell, as list templates do, and its inner View is then
            // used; any other kind of object leaves Content null.
            Content = content as View ?? (content as ViewCell)?.View;
        }
    }
}
