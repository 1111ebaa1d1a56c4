/*
 * Picks the data template for an ItemDiscount row from its flags. IsBoldElement is checked before
 * IsLastElement, so an item with both flags gets BoldElement; an item with neither gets
 * LightElement.
 */
using Xamarin.Forms;

namespace CaltaNia.Helpers
{
    public class DiscountItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate BoldElement { get; set; }
        public DataTemplate LightElement { get; set; }
        public DataTemplate LastElement { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The direct cast throws if the bound item is not an ItemDiscount.
            var itemDiscount = (Models.ItemDiscount)item;
            if (itemDiscount.IsBoldElement)
                return BoldElement;
            else if (itemDiscount.IsLastElement)
                return LastElement;

            return LightElement;
        }
    }
}
