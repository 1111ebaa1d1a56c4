using System.Runtime.CompilerServices;

namespace CaltaNia.Controls
{
    /// <summary>
    /// The tab view of the main page: exposes its tab bar and reports the selected index as
    /// SelectedTab, the name the page and its view model listen for.
    /// </summary>
    public class TabbedContentView : RedCorners.Forms.TabbedContentView
    {
        public RedCorners.Forms.TabBar tabbar => TabBar;

        public int SelectedTab => SelectedIndex;

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == SelectedIndexProperty.PropertyName)
                OnPropertyChanged(nameof(SelectedTab));
        }
    }
}
