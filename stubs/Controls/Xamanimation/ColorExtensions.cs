// Stand-in for Xamanimation's ColorTo extension: reports the end colour through the callback at once.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamanimation
{
    public static class ColorExtensions
    {
        public static Task ColorTo(this VisualElement self, Color fromColor, Color toColor, Action<Color> callback, uint length, Easing easing)
        {
            callback(toColor);
            return Task.CompletedTask;
        }
    }
}
