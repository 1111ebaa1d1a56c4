// Stand-in for Xamarin.Forms.Svg's SvgImageSource: an image source that names an embedded SVG resource and a tint colour; it holds them and draws nothing.
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms.Svg
{
    public class SvgImageSource : ImageSource
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(string), typeof(SvgImageSource), null);

        public static readonly BindableProperty ColorProperty =
            BindableProperty.Create(nameof(Color), typeof(Color), typeof(SvgImageSource), Color.Default);

        public static readonly BindableProperty WidthProperty =
            BindableProperty.Create(nameof(Width), typeof(double), typeof(SvgImageSource), 0d);

        public static readonly BindableProperty HeightProperty =
            BindableProperty.Create(nameof(Height), typeof(double), typeof(SvgImageSource), 0d);

        // The assembly whose embedded resources the names refer to; only drawing would read them.
        internal static Assembly ResourceAssembly { get; private set; }

        public string Source
        {
            get { return (string)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        // Null means the calling assembly holds the resources.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RegisterAssembly(Assembly typeHavingResource)
        {
            ResourceAssembly = typeHavingResource ?? Assembly.GetCallingAssembly();
        }

        // A resource that does not exist is not looked up here: only drawing would need its bytes.
        public static ImageSource FromSvgResource(string resource)
        {
            return new SvgImageSource { Source = resource };
        }

        public static ImageSource FromSvgResource(string resource, Color color)
        {
            return new SvgImageSource { Source = resource, Color = color };
        }
    }
}
