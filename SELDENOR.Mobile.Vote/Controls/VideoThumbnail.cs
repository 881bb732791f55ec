/*
 * Stacks a still picture and a centred play icon in one Grid cell and handles a tap anywhere on
 * the view. The tap first sets IsPlaying, whose two-way default lets a bound view model see it,
 * then takes the navigation service from the service locator and passes it VideoSource.
 */
using SELDENOR.Mobile.Core.Models.Config;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Controls
{
    /// <summary>
    /// A video's still picture with a play mark; a tap sets IsPlaying and plays VideoSource on the
    /// platform's video page.
    /// </summary>
    public class VideoThumbnail : ContentView
    {
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(string), typeof(VideoThumbnail));
        public static readonly BindableProperty VideoSourceProperty = BindableProperty.Create(nameof(VideoSource), typeof(string), typeof(VideoThumbnail));
        public static readonly BindableProperty DesignConfigProperty = BindableProperty.Create(nameof(DesignConfig), typeof(DesignConfig), typeof(VideoThumbnail));
        public static readonly BindableProperty IsPlayingProperty = BindableProperty.Create(nameof(IsPlaying), typeof(bool), typeof(VideoThumbnail), false, BindingMode.TwoWay);

        public VideoThumbnail()
        {
            var picture = new CachedImage { Aspect = Aspect.AspectFit };
            // ImageSource here is a string address handed to CachedImage, not a Xamarin.Forms
            // ImageSource; that is why the play icon below spells out the full type name.
            picture.SetBinding(CachedImage.ImageUrlProperty, new Binding(nameof(ImageSource), source: this));
            // The icon is an embedded resource looked up by its full name in this assembly, so
            // renaming or moving the file means changing this name too.
            var playMark = new Image
            {
                Source = Xamarin.Forms.ImageSource.FromResource("SELDENOR.Mobile.Vote.Images.Icons.Play.png", typeof(VideoThumbnail).Assembly),
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Content = new Grid { Children = { picture, playMark } };
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() =>
            {
                // IsPlaying is set to true here and is never set back to false in this class.
                IsPlaying = true;
                // The service is looked up at tap time, so the locator must be set up before the
                // first tap; VideoSource is passed on unchecked.
                CommonServiceLocator.ServiceLocator.Current.GetInstance<SELDENOR.Mobile.Core.Interfaces.INativeNavigationService>().NavigateToVideoPage(VideoSource);
            }) });
        }

        public string ImageSource
        {
            get { return (string)GetValue(ImageSourceProperty); }
            set { SetValue(ImageSourceProperty, value); }
        }

        public string VideoSource
        {
            get { return (string)GetValue(VideoSourceProperty); }
            set { SetValue(VideoSourceProperty, value); }
        }

        public DesignConfig DesignConfig
        {
            get { return (DesignConfig)GetValue(DesignConfigProperty); }
            set { SetValue(DesignConfigProperty, value); }
        }

        public bool IsPlaying
        {
            get { return (bool)GetValue(IsPlayingProperty); }
            set { SetValue(IsPlayingProperty, value); }
        }
    }
}
