// Stand-in for Xamarin.Forms.PancakeView's Border: the colour and thickness of a PancakeView's border.
namespace Xamarin.Forms.PancakeView
{
    public class Border
    {
        public Color Color { get; set; }

        public int Thickness { get; set; }
    }
}
