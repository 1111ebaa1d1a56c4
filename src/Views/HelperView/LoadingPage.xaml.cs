/*
 * Content page whose compiled XAML layout is built by the constructor. It adds no logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views.HelperView
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoadingPage : ContentPage
    {
		public LoadingPage ()
		{
			InitializeComponent ();
		}
	}
}
