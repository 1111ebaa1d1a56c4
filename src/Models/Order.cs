/*
 * An order's list of items together with its decimal points total.
 */
using System.Collections.Generic;

namespace CaltaNia.Models
{
    public class Order
    {
        public List<OrderItem> OrderItems { get; set; }

        public decimal OrderPoints { get; set; }
    }
}
