using Xamarin.Forms;

namespace CaltaNia.Controls
{
    /// <summary>
    /// Image the user can pinch to zoom and pan; the platform does the zooming.
    /// </summary>
    public class ZoomableImage : Image
    {
    }
}
