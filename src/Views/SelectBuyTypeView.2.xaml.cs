using CaltaNia.Controls;
using CaltaNia.Helpers;
using CaltaNia.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectBuyTypeView : SfBorder
    {
        /// <summary>
        /// The view model comes from Prism auto-wiring in XAML, not from this constructor.
        /// </summary>
        public SelectBuyTypeView()
        {
            // Builds the compiled XAML tree.
            InitializeComponent();
        }
    }
}
