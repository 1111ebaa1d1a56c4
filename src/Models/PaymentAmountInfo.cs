/*
 * Newtonsoft.Json public-field model for a payment state plus approved, deposited and refunded
 * amounts, each int staying 0 when its key is absent.
 */
using Newtonsoft.Json;

namespace CaltaNia.Models
{
    public class PaymentAmountInfo
    {
        [JsonProperty("paymentState")]
        public string PaymentState;

        [JsonProperty("approvedAmount")]
        public int ApprovedAmount;

        [JsonProperty("depositedAmount")]
        public int DepositedAmount;

        [JsonProperty("refundedAmount")]
        public int RefundedAmount;
    }
}
