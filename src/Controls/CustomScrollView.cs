/*
 * Multi-page container that builds a plain Page for each item, titled with item.ToString() unless
 * the item is null.
 */
using Xamarin.Forms;

namespace CaltaNia.Controls
{
	public class CustomScrollView : MultiPage<Page>
	{
	    protected override Page CreateDefault(object item)
	    {
	        var page = new Page();

	        if (item != null)
	            page.Title = item.ToString();

	        return page;
	    }
    }
}
