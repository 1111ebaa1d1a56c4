/*
 * Selects the template for a Subscription card. A purchase date marks it as purchased, and it then
 * gets PurchasedLessTen when AvailableQuantity is 10 or less and PurchasedMoreTen above that;
 * unpurchased subscriptions get NotPurchased.
 */
using CaltaNia.Models;
using Xamarin.Forms;

namespace CaltaNia.Helpers
{
    public class SubscriptionTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PurchasedLessTen { get; set; }
        public DataTemplate PurchasedMoreTen { get; set; }
        public DataTemplate NotPurchased { get; set; }
        public DataTemplate NotEnough { get; set; }


        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var sub = (Subscription)item;

            if (sub.PurchaseDt.HasValue)
            {
                // The boundary is inclusive: exactly 10 remaining selects PurchasedLessTen, while
                // 11 selects PurchasedMoreTen.
                if (sub.AvailableQuantity <= 10)
                    return PurchasedLessTen;
                else
                    return PurchasedMoreTen;
            }

            return NotPurchased;
        }
    }
}
