/*
 * Defines a Xamarin.Forms page whose layout comes entirely from its compiled XAML, with no extra
 * code-behind logic.
 */
using CaltaNia.Resources;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CaltaNia.Models;
using Xamarin.Essentials;
using ZXing.Net.Mobile.Forms;
using RedCorners.Forms;
using MonkeyCache.FileStore;
using CaltaNia.Services;

namespace CaltaNia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ManagingPaymentPage : ContentPage
	{
		public ManagingPaymentPage()
		{
			// Builds the XAML-declared elements, so named controls are only usable after this
			// call.
			InitializeComponent();
		}

	}
}
