/*
 * Selects the data template for a second-screen frame from the application's resource dictionary,
 * keyed by the frame's FrameType. Each recognised type maps to a named template, two types share
 * the standard template, and any other value falls back to a default template. The lookup reads
 * Application.Current.Resources on every conversion, so the named templates must already be
 * defined there when a binding evaluates. It is one-way.
 */
using System;
using SELDENOR.Mobile.Core.Models.SignalR;
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Converters
{
    public class SecondTypeToDataTemplateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DataTemplate result = null;

            // The exact type comparison lets through only a boxed FrameType. Null, an int or any
            // other type returns null instead of a template.
            if (value?.GetType() != typeof(FrameType)) return null;

            switch ((FrameType)value)
            {
                case (FrameType.VoteImage):
                    result = (DataTemplate)Application.Current.Resources["SecondScreenFullscreenImage"];
                    break;
                case (FrameType.Message):
                    result = (DataTemplate)Application.Current.Resources["SecondScreenMessage"];
                    break;
                // VoteVideo and VoteText both resolve to the standard template, while YoutubeVideo
                // has its own.
                case (FrameType.VoteVideo):
                case (FrameType.VoteText):
                    result = (DataTemplate)Application.Current.Resources["SecondScreenStandard"];
                    break;
                case (FrameType.Web):
                    result = (DataTemplate)Application.Current.Resources["SecondScreenWeb"];
                    break;
                case (FrameType.PollVote):
                    result = (DataTemplate)Application.Current.Resources["SecondScreenVote"];
                    break;
                case (FrameType.YoutubeVideo):
                    result = (DataTemplate)Application.Current.Resources["SecondScreenVideo"];
                    break;
                case (FrameType.Rating):
                    result = (DataTemplate)Application.Current.Resources["SecondScreenRating"];
                    break;
                case (FrameType.Clicker):
                    result = (DataTemplate)Application.Current.Resources["SecondScreenClicker"];
                    break;
                case (FrameType.Quiz):
                    result = (DataTemplate)Application.Current.Resources["SecondScreenQuiz"];
                    break;
                // Any FrameType member without a case here gets the default template, including
                // members added to the enum later.
                default:
                    result = (DataTemplate)Application.Current.Resources["SecondScreenDefault"];
                    break;
            }

            return result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
