/*
 * Chooses AdvancedTemplate for a Discount whose ProdNum is exactly one more than its Score, and
 * BasicTemplate otherwise. For example, ProdNum 5 with Score 4 gives Advanced, and ProdNum 5 with
 * Score 3 gives Basic.
 */
using Xamarin.Forms;

namespace CaltaNia.Helpers
{
    public class DiscountTemplateSelector : DataTemplateSelector
    {
        public DataTemplate BasicTemplate { get; set; }
        public DataTemplate AdvancedTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var prodnum = ((Models.Discount)item).ProdNum;
            var score = ((Models.Discount)item).Score;
            return (prodnum - score) == 1 ? AdvancedTemplate : BasicTemplate ;
        }
    }
}
