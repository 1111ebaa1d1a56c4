/*
 * Highlights the tapped menu icon. On the main thread it rebuilds the tapped image's SVG in the
 * "Green" resource color and starts its animation, and it rebuilds the previously tapped image in
 * "Blue". The prevImage field carries the last tapped image from one invocation to the next.
 */
using Prism.Common;
using Xamarin.Forms;
using Xamarin.Forms.Svg;

namespace CaltaNia.TriggerAction
{
    public class ChangeOnMenuIconAction : TriggerAction<Image>
    {
        Image prevImage;
        protected override void Invoke(Image sender)
        {
            Device.BeginInvokeOnMainThread(() => {

                if (prevImage != null)
                {
                    // The previous icon is rebuilt from its own resource, only in blue.
                    prevImage.Source = SvgImageSource.FromSvgResource(((prevImage.Source as SvgImageSource).Source), Application.Current.Resources.GetValue<Color>("Blue"));
                }

                // Both images must already hold an SvgImageSource, because the recolored source is
                // rebuilt from that source's resource.
                sender.Source = SvgImageSource.FromSvgResource(((sender.Source as SvgImageSource).Source), Application.Current.Resources.GetValue<Color>("Green"));
                sender.IsAnimationPlaying = true;
                prevImage = sender;

            });
        }
    }
}
