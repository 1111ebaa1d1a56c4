/*
 * Holds an image reference, a link and the Aspect used to scale the image.
 */
using Xamarin.Forms;

namespace CaltaNia.Models
{
    public class ActionImg
    {
        public string Image { get; set; }
        public string Url { get; set; }
        public Aspect Aspect { get; set; }
    }
}
