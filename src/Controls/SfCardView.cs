using Xamarin.Forms;

namespace CaltaNia.Controls
{
    /// <summary>
    /// A card that AnimationArgs animates; the platform draws it.
    /// </summary>
    public class SfCardView : ContentView
    {
    }
}
