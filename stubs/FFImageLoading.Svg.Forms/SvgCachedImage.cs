// Stand-in for FFImageLoading.Svg.Forms' SvgCachedImage: a CachedImage whose source is an SVG; it holds the source and draws nothing.
using FFImageLoading.Forms;

namespace FFImageLoading.Svg.Forms
{
    public class SvgCachedImage : CachedImage
    {
    }
}
