/*
 * A XAML-compiled view derived from SfBorder, whose constructor only builds the content declared
 * in its markup.
 */
using Prism.Events;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CaltaNia.Controls;
namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenFullScreenImage : SfBorder
    {
        
        public OpenFullScreenImage()
        {
            // Loads the compiled XAML; without this call the markup-defined children are never
            // created.
            InitializeComponent();
            
        }
    }
}
