/*
 * Plain product record with no serializer attributes; every field, Active included, is a string,
 * so flags compare as text.
 */
namespace CaltaNia.Models
{
    public class Product
    {
		//productId
		public string ProductId { get; set; }
		//productName
		public string ProductName { get; set; }
		public string ProductCode { get; set; }
		//productCategory
		public string ProductCategory { get; set; }
		//productType
		public string ProductType { get; set; }
		//productStatus
		public string ProductStatus { get; set; }
		//active
		public string Active { get; set; }
	}
}
