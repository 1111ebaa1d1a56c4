/*
 * Card and approval details that Newtonsoft maps from camel-case JSON keys. A masked PAN is held
 * in MaskedPan, and a separate Pan field sits beside it.
 */
using Newtonsoft.Json;

namespace CaltaNia.Models
{
    public class CardAuthInfo
    {
        [JsonProperty("maskedPan")]
        public string MaskedPan;

        [JsonProperty("expiration")]
        public string Expiration;

        [JsonProperty("cardholderName")]
        public string CardholderName;

        [JsonProperty("approvalCode")]
        public string ApprovalCode;

        [JsonProperty("paymentSystem")]
        public string PaymentSystem;

        [JsonProperty("pan")]
        public string Pan;
    }
}
