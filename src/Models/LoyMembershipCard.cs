/*
 * A loyalty card entry with camel-case keys for System.Text.Json. Every field is a string except
 * Id, which is object, so System.Text.Json fills it with a JsonElement rather than a number or
 * text.
 */
using System.Text.Json.Serialization;

namespace CaltaNia.Models
{
    public class LoyMembershipCard
    {
        [JsonPropertyName("id")]
        public object Id { get; set; }

        [JsonPropertyName("cardNumber")]
        public string CardNumber { get; set; }

        [JsonPropertyName("cardStatusCode")]
        public string CardStatusCode { get; set; }

        [JsonPropertyName("cardType")]
        public string CardType { get; set; }

        [JsonPropertyName("tatActivationDate")]
        public string TatActivationDate { get; set; }

        [JsonPropertyName("tatReasonBlock")]
        public string TatReasonBlock { get; set; }

        [JsonPropertyName("tatTransferDate")]
        public string TatTransferDate { get; set; }
        
        [JsonPropertyName("cardEANNumber")]
        public string CardEANNumber { get; set; }
    }
}
