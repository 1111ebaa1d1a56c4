/*
 * Returns the one assigned DataTemplate for every map item, whatever the item or container.
 */
using Xamarin.Forms;

namespace CaltaNia.Extensions
{
    public class MapItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DataTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return DataTemplate;
        }
    }
}
