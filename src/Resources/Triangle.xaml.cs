/*
 * Code-behind for an Image defined in compiled XAML; the constructor only loads that XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Triangle : Image
    {
        public Triangle()
        {
            InitializeComponent();
        }
    }
}
