using System;
using SELDENOR.Mobile.Vote.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELDENOR.Mobile.Vote.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HierarchicalItemsPage : HeaderedContentPage
    {
        /// <summary>
        /// Setting this property rebuilds the page: it gets a fresh ItemTemplateContext as its
        /// binding context, and the given template is wrapped in a parent template that is assigned
        /// to ItemTemplate.
        /// </summary>
        public new static readonly BindableProperty DataTemplateProperty =
            BindableProperty.Create(nameof(DataTemplate), typeof(DataTemplate),
            typeof(HierarchicalItemsPage), null,
            BindingMode.OneWay, null,
            (b, o, n) =>
            {
                // If an exception is thrown, only its message is written. ItemTemplate then keeps
                // its earlier value, because the assignment comes last.
                try
                {
                    var me = b as HierarchicalItemsPage;
                    ItemTemplateContext pageVM = new ItemTemplateContext();
                    if (me != null)
                        me.BindingContext = pageVM;

                    DataTemplate root = (n as DataTemplate);

                    // This factory runs once for each item view created. Each item gets its own
                    // content and nested views. Every binding below has pageVM as its source, not
                    // the item's own binding context.
                    var parentTemplate = new DataTemplate(() =>
                    {
                        var oldBinding = root.CreateContent() as View;
                        var nestedItemsView = new ItemsView();
                        nestedItemsView.SetBinding(ItemsView.ItemsSourceProperty,
                            new Binding("Items",
                                        BindingMode.OneWay,
                                        null,
                                        null,
                                        null,
                                        pageVM));

                        nestedItemsView.SetBinding(View.MarginProperty,
                            new Binding("NestedItemMargin",
                                        BindingMode.OneWay,
                                        converter: new Converters.PaddingConverter(),
                                        converterParameter: 0,
                                        source: pageVM));
                        nestedItemsView.SetBinding(View.RotationProperty,
                            new Binding("NestedRotation",
                                        BindingMode.OneWay,
                                        null,
                                        null,
                                        null,
                                        pageVM));
                        // me.DataTemplate holds the template that was passed in, not
                        // parentTemplate. Nested items therefore show only that content, and this
                        // code adds no deeper nesting beneath them.
                        nestedItemsView.ItemTemplate = me.DataTemplate;
                        var nestedLayout =
                                new StackLayout()
                                {
                                    Spacing = 10,
                                    Children = { nestedItemsView }
                                };

                        var boundExpanding = new Binding("IsExpandable",
                            BindingMode.OneWay,
                            null,
                            null,
                            null,
                            pageVM);
                        var boundExpanded = new Binding("IsExpanded",
                            BindingMode.OneWay,
                            null,
                            null,
                            null,
                            pageVM);
                        var boundIndent = new Binding("TreeStateIndent",
                            BindingMode.OneWay,
                            converter: new Converters.ThicknessConverter(),
                            converterParameter: null,
                            source: pageVM);
                        // The whole nested block, including its spacing, is shown or hidden by
                        // IsExpanded.
                        nestedLayout.SetBinding(StackLayout.IsVisibleProperty, boundExpanded);
                        nestedItemsView.SetBinding(View.MarginProperty, boundIndent);

                        var outerLayout =
                            new StackLayout()
                            {
                                Children = { oldBinding, nestedLayout }
                            };
                        // The outer margin wraps both the item's content and its nested block, so
                        // NestedPadding moves the item together with its children.
                        outerLayout.SetBinding(View.MarginProperty, new Binding("NestedPadding",
                                        BindingMode.OneWay,
                                        converter: new Converters.PaddingConverter(),
                                        converterParameter: 0,
                                        source: pageVM));

                        return outerLayout;
                    });
                    me.ItemTemplate = parentTemplate;
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }
            });

        /// <summary>
        /// This declaration hides the inherited DataTemplate member because it is marked new.
        /// Setting the value through a base-class reference does not run the rebuild above.
        /// </summary>
        public new DataTemplate DataTemplate
        {
            get => (DataTemplate)GetValue(DataTemplateProperty);
            set => SetValue(DataTemplateProperty, value);
        }

        public HierarchicalItemsPage()
        {
            InitializeComponent();
        }
    }
}
