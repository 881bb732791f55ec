using SELDENOR.Mobile.Core.Models.Hierarchical;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.TemplateSelectors
{
    /// <summary>
    /// Hierarchical element data template selector.
    /// </summary>
    public class HierarchicalElementDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Gets or sets the default only title template.
        /// </summary>
        /// <value>The default only title template.</value>
        public DataTemplate DefaultOnlyTitleTemplate { get; set; }
        
        /// <summary>
        /// Gets or sets the default template.
        /// </summary>
        /// <value>The default template.</value>
        public DataTemplate DefaultTemplate { get; set; }

        /// <summary>
        /// Gets or sets the full width image template.
        /// </summary>
        /// <value>The full width image template.</value>
        public DataTemplate FullWidthImageTemplate { get; set; }

        /// <summary>
        /// Gets or sets the full width image card template.
        /// </summary>
        /// <value>The full width image card template.</value>
        public DataTemplate FullWidthImageCardTemplate { get; set; }

        /// <summary>
        /// Selects the template for the item.
        /// </summary>
        /// <returns>The selected template.</returns>
        /// <param name="item">Item.</param>
        /// <param name="container">Container.</param>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Anything that is not a HierarchicalElement, including null, gets no template.
            var element = item as HierarchicalElement;
            if (element == null)
            {
                return null;
            }

            // An explicit image layout wins over the description check below. A full-width item
            // uses its image template even when it has a description.
            switch (element.LayoutType)
            {
                case LayoutType.FullWidthImage:
                    return FullWidthImageTemplate;
                case LayoutType.FullWidthImageCard:
                    return FullWidthImageCardTemplate;
            }

            // Every other layout falls back on whether there is text to show. A null or empty
            // Description gets the title-only template, so the list shows no blank description
            // row.
            return string.IsNullOrEmpty(element.Description) ? DefaultOnlyTitleTemplate : DefaultTemplate;
        }
    }
}
