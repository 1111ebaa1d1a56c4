/*
 * A reusable view whose layout comes from its paired XAML.
 */
namespace CaltaNia.Views
{
    using Helpers;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class HeaderView : ContentView
    {
        public HeaderView()
        {
            // Loads the XAML layout; named elements exist only after this.
            InitializeComponent();
        }
    }
}
