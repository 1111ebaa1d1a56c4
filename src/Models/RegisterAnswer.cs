/*
 * Newtonsoft.Json public-field model for an order registration reply: an order id and a form URL.
 */
using Newtonsoft.Json;

namespace CaltaNia.Models
{
    public class RegisterAnswer
    {
        [JsonProperty("orderId")]
        public string OrderId;

        [JsonProperty("formUrl")]
        public string FormUrl;
    }
}
