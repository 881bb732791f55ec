using SELDENOR.Mobile.Vote.Extensions;
using SELDENOR.Mobile.Vote.Services.Interfaces;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SELDENOR.Mobile.Core.Services.Interfaces;
using SELDENOR.Mobile.Vote.Services;
using GalaSoft.MvvmLight.Ioc;

namespace SELDENOR.Mobile.Vote.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VoteControl : ContentView
    {
        public VoteControl()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the binding is set on a fully built view; the
            // picture provider must already be registered in SimpleIoc.
            init();
        }

        private void init()
        {
            var pictureProvider = SimpleIoc.Default.GetInstance<IPictureProvider>() as VotePictureProvider;

            // A null ExternalBindingPath leaves the style from XAML in place; otherwise Style
            // follows that path on the binding context.
            if (pictureProvider.ExternalBindingPath != null)
                SetBinding(StyleProperty, pictureProvider.ExternalBindingPath);
        }

        private DataTemplate CreateQuestionTemplate()
        {
            return new DataTemplate(() =>
            {
                // Bindings use this named element as their source, so the template reads VoteData
                // and DesignConfig from it and not from each item's context.
                var view = this.FindByName<object>("View");
                var converter = FindConverter("StringToColorConverter");

                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    Padding = new Thickness(6, 6, 6, 0)
                };
                // Two auto-sized rows, question above subtitle, each as tall as its wrapped text.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var message = new Label();
                message.SetBinding(Label.TextProperty, new Binding("VoteData.Question.Message", source: view));
                message.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                message.SetBinding(Label.TextColorProperty, new Binding("DesignConfig.AppDesign.TextColor", converter: converter, source: view));
                message.LineBreakMode = LineBreakMode.WordWrap;
                grid.Children.Add(message);

                var subMessage = new Label();
                Grid.SetRow(subMessage, 1);
                subMessage.SetBinding(Label.TextProperty, new Binding("VoteData.Question.SubMessage", source: view));
                subMessage.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                subMessage.SetBinding(Label.TextColorProperty, new Binding("DesignConfig.AppDesign.TextColor", converter: converter, source: view));
                subMessage.LineBreakMode = LineBreakMode.WordWrap;
                grid.Children.Add(subMessage);

                return grid;
            });
        }

        /// <summary>
        /// The control's own resources win over application resources; returns null when the key is
        /// missing or the value is not a converter.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }
    }
}
