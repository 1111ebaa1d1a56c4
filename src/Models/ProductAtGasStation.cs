using System.Text.Json.Serialization;

namespace CaltaNia.Models
{
    /// <summary>
    /// Product availability at one station, bound with System.Text.Json attributes, not Newtonsoft
    /// ones.
    /// </summary>
    public class ProductAtGasStation
    {
        /// <summary>
        /// id АЗС
        /// </summary>
        [JsonPropertyName("gasStationId")]
        public string GasStationId
        { get; set; }
        /// <summary>
        /// id товара
        /// </summary>
        [JsonPropertyName("productId")]
        public string ProductId
        { get; set; }
        /// <summary>
        /// Номер АЗС
        /// </summary>
        [JsonPropertyName("gasStationNumber")]
        public string GasStationNumber
        { get; set; }
        /// <summary>
        /// Адрес АЗС
        /// </summary>
        [JsonPropertyName("gasStationAddress")]
        public string GasStationAddress
        { get; set; }
        /// <summary>
        /// Название АЗС
        /// </summary>
        [JsonPropertyName("gasStationName")]
        public string GasStationName
        { get; set; }
        /// <summary>
        /// Название товара
        /// </summary>
        [JsonPropertyName("productName")]
        public string ProductName
        { get; set; }
        /// <summary>
        /// Категория товара в СК
        /// </summary>
        [JsonPropertyName("productCategory")]
        public string ProductCategory
        { get; set; }
    }
}
