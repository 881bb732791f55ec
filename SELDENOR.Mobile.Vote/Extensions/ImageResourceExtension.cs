/*
 * A XAML markup extension that loads an embedded image resource from this assembly.
 * ContentProperty lets the resource name be written positionally, and a null Source yields no
 * image.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SELDENOR.Mobile.Vote.Extensions
{
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension
    {
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
            {
                return null;
            }

            return ImageSource.FromResource(Source, typeof(ImageResourceExtension).Assembly);
        }
    }
}
