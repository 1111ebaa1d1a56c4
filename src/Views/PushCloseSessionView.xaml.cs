/*
 * Code-behind for a compiled XAML view rooted in SfBorder.
 */
using CaltaNia.Controls;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PushCloseSessionView : SfBorder
    {
        public PushCloseSessionView()
        {
            // Builds the XAML-declared content; named elements stay null until then.
            InitializeComponent();
        }
    }
}
