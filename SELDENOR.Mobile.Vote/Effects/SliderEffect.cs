/*
 * A routing effect that Xamarin.Forms resolves to the platform effect registered under this id.
 */
using Xamarin.Forms;

namespace SELDENOR.Mobile.Vote.Effects
{
    public class SliderEffect : RoutingEffect
    {
        public SliderEffect() : base("SELDENOR.Mobile.Vote.SliderEffect") { }
    }
}
