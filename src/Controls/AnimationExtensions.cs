/*
 * Runs an animation on an SfBorder by setting it as the animation's Target and awaiting Begin,
 * returning true on success.
 */
using System;
using System.Threading.Tasks;
using Xamanimation;
using CaltaNia.Extensions;
using Xamarin.Forms;

namespace CaltaNia.Controls
{
    public static class AnimationExtensions
    {
        public static async Task<bool> Animate(this SfBorder visualElement, AnimationBase animation)
        {
            try
            {
                animation.Target = visualElement;

                await animation.Begin();

                return true;
            }
            catch (Exception ex)
            {
                FirebaseExtensions.RecordException(ex);
                // Any exception is recorded and turned into false, so callers awaiting this never
                // see it thrown.
                return false;
            }
        }
    }
}
