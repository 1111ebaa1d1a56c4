using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaltaNia.Views
{
    public partial class SeasonTicketsPage : ContentView
    {

        #region OnPropertyChanged;
        /// <summary>
        /// Empty handler for the horizontal pager's Scrolled event; the XAML attaching it needs
        /// this name to keep compiling.
        /// </summary>
        private void HorizontalViewPagerElementScrolled(object sender, ItemsViewScrolledEventArgs e)
        {

        }

        #endregion
    }
}
