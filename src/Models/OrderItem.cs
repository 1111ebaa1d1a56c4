/*
 * Plain order line pairing a product code with requested quantity and a decimal base cost.
 */
namespace CaltaNia.Models
{
	public class OrderItem
	{
		public int QuantityRequested { get; set; }
		public string ProductCode { get; set; }
		public decimal BaseItemCost { get; set; }
	}
}
