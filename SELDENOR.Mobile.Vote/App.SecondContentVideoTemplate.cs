/*
 * Builds a data template that shows a video thumbnail for each item's second content, with paths
 * resolved against the item's binding context.
 */
using Xamarin.Forms;
using SELDENOR.Mobile.Core.Services;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using SELDENOR.Mobile.Vote.Controls;
using SELDENOR.Mobile.Vote.Views;

namespace SELDENOR.Mobile.Vote
{
    public partial class App : Application
    {
        private static DataTemplate CreateSecondContentVideoTemplate()
        {
            // The factory runs for each created item, so every item gets its own thumbnail.
            return new DataTemplate(() =>
            {
                var thumbnail = new VideoThumbnail();
                thumbnail.SetBinding(VideoThumbnail.ImageSourceProperty, "SecondContent.ImageUrl");
                thumbnail.SetBinding(VideoThumbnail.VideoSourceProperty, "SecondContent.MediaUrl");
                thumbnail.SetBinding(VideoThumbnail.DesignConfigProperty, "ProgramViewModel.ProgramDesignConfig");
                // TwoWay sends changes to the thumbnail's IsPlaying back to the item's
                // IsVideoPlaying.
                thumbnail.SetBinding(VideoThumbnail.IsPlayingProperty, "IsVideoPlaying", BindingMode.TwoWay);
                return thumbnail;
            });
        }
    }
}
