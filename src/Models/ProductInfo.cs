/*
 * System.Text.Json model with the same fields as Product, each bound to an explicit camelCase key
 * through JsonPropertyName.
 */
using System.Text.Json.Serialization;

namespace CaltaNia.Models
{
    public class ProductInfo
    {
		//productId
		[JsonPropertyName("productId")]
		public string ProductId { get; set; }
		//productName
		[JsonPropertyName("productName")]
		public string ProductName { get; set; }
		/// <summary>
		/// JsonPropertyName attributes steer only System.Text.Json; a Newtonsoft serializer ignores
		/// them and uses the property names instead.
		/// </summary>
		[JsonPropertyName("productCode")]
		public string ProductCode { get; set; }
		//productCategory
		[JsonPropertyName("productCategory")]
		public string ProductCategory { get; set; }
		//productType
		[JsonPropertyName("productType")]
		public string ProductType { get; set; }
		//productStatus
		[JsonPropertyName("productStatus")]
		public string ProductStatus { get; set; }
		//active
		[JsonPropertyName("active")]
		public string Active { get; set; }
	}
}
