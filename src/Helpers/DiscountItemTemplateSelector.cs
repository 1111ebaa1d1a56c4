using Xamarin.Forms;

namespace CaltaNia.Helpers
{
    public class DiscountItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate BoldElement { get; set; }
        public DataTemplate LigthElement { get; set; }
        public DataTemplate LastElement { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The cast throws if the item is not an ItemDiscount. Bold wins over last when both
            // flags are set.
            var diedsCount = (Models.ItemDiscount)item;
            if (diedsCount.IsBoldElement)
                return BoldElement;
            else if (diedsCount.IsLastElement)
                return LastElement;

            return LigthElement;
        }
    }
}
