using Xamarin.Forms;

namespace CaltaNia.Controls
{
    /// <summary>
    /// Entry drawn without an underline; IndexItem is its place among sibling entries.
    /// </summary>
    public class BorderlessEntry : Entry
    {
        public int IndexItem { get; set; }
    }
}
