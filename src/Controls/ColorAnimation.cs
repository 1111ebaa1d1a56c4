/*
 * Animation that fades the target's background from its color at the moment Begin is called to
 * ToColor, running the color tween on the main thread.
 */
using System;
using System.Threading.Tasks;
using Xamanimation;
using Xamarin.Forms;

namespace CaltaNia.Controls
{
    public class ColorAnimation : AnimationBase
    {
        public Color ToColor
        {
            get { return (Color)GetValue(ToColorProperty); }
            set { SetValue(ToColorProperty, value); }
        }

        public static new readonly BindableProperty ToColorProperty = BindableProperty.Create(nameof(ToColor), typeof(Color), typeof(ColorAnimation), Color.Default, BindingMode.OneTime);

        protected override Task BeginAnimation()
        {
            if (Target == null)
                throw new System.NullReferenceException($"Null Target property.");

            Color fromColor = Target.BackgroundColor;
            // This task completes once the tween has been posted to the main thread, not when the
            // fade ends. Convert.ToUInt32 parses the string Duration, so "750" becomes 750.
            return Task.Run(() =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await Target.ColorTo(fromColor, ToColor, (color) => Target.BackgroundColor = color, Convert.ToUInt32(Duration), null);

                });


            });
        }
    }
}
