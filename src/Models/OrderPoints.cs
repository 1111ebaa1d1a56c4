/*
 * Newtonsoft.Json request model for an order paid with points, mapping each property to an
 * explicit camelCase key.
 */
using Newtonsoft.Json;

namespace CaltaNia.Models
{
    public class OrderPoints
    {
        [JsonProperty("cardNum")]
        public string CardNum { get; set; }

        /// <summary>
        /// The quantity and both cost fields are strings, so they are written to JSON as string
        /// values and any number formatting is the caller's job.
        /// </summary>
        [JsonProperty("quantityRequested")]
        public string QuantityRequested { get; set; }

        [JsonProperty("tatProductIntegrationId")]
        public string TatProductIntegrationId { get; set; }

        [JsonProperty("paymentType")]
        public string PaymentType { get; set; }

        [JsonProperty("paymentTypeDetail")]
        public string PaymentTypeDetail { get; set; }

        [JsonProperty("baseItemCost")]
        public string BaseItemCost { get; set; }

        [JsonProperty("baseItemPoints")]
        public string BaseItemPoints { get; set; }
    }
}
