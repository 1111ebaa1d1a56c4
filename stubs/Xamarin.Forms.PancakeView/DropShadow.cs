// Stand-in for Xamarin.Forms.PancakeView's DropShadow: the blur, colour, offset and opacity of a PancakeView's shadow.
namespace Xamarin.Forms.PancakeView
{
    public class DropShadow
    {
        public double BlurRadius { get; set; }

        public Color Color { get; set; }

        public Point Offset { get; set; }

        public double Opacity { get; set; }
    }
}
