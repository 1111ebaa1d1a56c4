using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    public partial class PrimaryPage : ContentView
    {
    }
}
