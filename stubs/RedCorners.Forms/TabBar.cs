// Stand-in for RedCorners.Forms' TabBar: the bar of a TabbedContentView; its Children[0] is the Grid of ImageButton2 tab buttons.
using Xamarin.Forms;

namespace RedCorners.Forms
{
    public class TabBar : Grid
    {
        internal TabBar()
        {
            Children.Add(Buttons);
        }

        internal Grid Buttons { get; } = new Grid { ColumnSpacing = 0 };
    }
}
