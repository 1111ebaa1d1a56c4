using RedCorners.Forms;
using Xamarin.Forms;

namespace CaltaNia.Views
{
	public partial class Tabbed : ContentPage
	{
		/// <summary>
		/// Loads the XAML and binds named elements in place of generated InitializeComponent code.
		/// </summary>
		void __InitComponentRuntime()
		{
			Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(Tabbed));
			Container = this.FindByName<ContentPage>("Container");
			// FindByName runs only after LoadFromXaml, because names resolve only once the layout
			// exists.
			TabbedContentView = this.FindByName<Controls.TabbedContentView>("TabbedContentView");
			MoreItem = this.FindByName<TitledContentView>("MoreItem");
		}
	}
}
