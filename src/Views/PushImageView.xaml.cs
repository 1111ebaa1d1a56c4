/*
 * Grid-based view whose content is built from its paired XAML markup.
 */
using Xamarin.Forms;

namespace CaltaNia.Views
{
    public partial class PushImageView : Grid
    {
        public PushImageView()
        {
            // Must run first so elements named in the XAML exist.
            InitializeComponent();
        }
    }
}
