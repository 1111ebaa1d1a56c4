using Xamarin.Forms;

namespace CaltaNia.Controls
{
    public partial class HorizontalGrid
    {
        /// <summary>
        /// Copied onto each item's frame when the items are built.
        /// </summary>
        public float CornerRadius { get; set; }
        public bool HasShadow { get; set; }
        public Color BorderColor { get; set; }
    }
}
