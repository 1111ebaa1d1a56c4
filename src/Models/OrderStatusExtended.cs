/*
 * Newtonsoft.Json target for an extended order-status reply, mapped onto public fields rather than
 * properties. Newtonsoft fills public fields by their camelCase keys, and any key missing from the
 * reply leaves its field at the default: null for references, 0 for the int and long fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CaltaNia.Models
{
    public class OrderStatusExtended
    {
        [JsonProperty("errorCode")]
        public string ErrorCode;

        [JsonProperty("errorMessage")]
        public string ErrorMessage;

        [JsonProperty("orderNumber")]
        public string OrderNumber;

        [JsonProperty("orderStatus")]
        public int OrderStatus;

        [JsonProperty("actionCode")]
        public int ActionCode;

        [JsonProperty("actionCodeDescription")]
        public string ActionCodeDescription;

        [JsonProperty("amount")]
        public int Amount;

        [JsonProperty("currency")]
        public string Currency;

        /// <summary>
        /// Date and AuthDateTime stay raw long numbers; nothing here turns them into DateTime
        /// values.
        /// </summary>
        [JsonProperty("date")]
        public long Date;

        [JsonProperty("orderDescription")]
        public string OrderDescription;

        [JsonProperty("ip")]
        public string Ip;

        /// <summary>
        /// Typed as List&lt;object&gt;, so Newtonsoft fills each entry with a generic JSON token,
        /// not a model type; readers must inspect that token themselves.
        /// </summary>
        [JsonProperty("merchantOrderParams")]
        public List<object> MerchantOrderParams;

        [JsonProperty("transactionAttributes")]
        public List<object> TransactionAttributes;

        /// <summary>
        /// Attribute here resolves inside CaltaNia.Models if a type of that name exists there,
        /// otherwise to System.Attribute.
        /// </summary>
        [JsonProperty("attributes")]
        public List<Attribute> Attributes;

        [JsonProperty("cardAuthInfo")]
        public CardAuthInfo CardAuthInfo;

        [JsonProperty("authDateTime")]
        public long AuthDateTime;

        [JsonProperty("terminalId")]
        public string TerminalId;

        [JsonProperty("authRefNum")]
        public string AuthRefNum;

        [JsonProperty("paymentAmountInfo")]
        public PaymentAmountInfo PaymentAmountInfo;

        [JsonProperty("bankInfo")]
        public BankInfo BankInfo;

    }
}
