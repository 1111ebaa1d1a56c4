using Xamarin.Forms;

namespace CaltaNia.Views
{
    public partial class HistoryTransaction : ContentPage
    {
        /// <summary>
        /// Filled with history entries by the rest of the screen's code.
        /// </summary>
        private StackLayout Container;

        /// <summary>
        /// Container is null until this runs; call before adding entries.
        /// </summary>
        private void InitializeComponent()
        {
            Container = new StackLayout();
            Content = Container;
        }
    }
}
