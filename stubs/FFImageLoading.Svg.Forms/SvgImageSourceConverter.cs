// Stand-in for FFImageLoading.Svg.Forms' SvgImageSourceConverter: the app only declares it as a resource and never uses it.
namespace FFImageLoading.Svg.Forms
{
    public class SvgImageSourceConverter
    {
    }
}
