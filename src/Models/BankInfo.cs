/*
 * Bank name, country code and country name, which Newtonsoft maps from camel-case JSON keys.
 */
using Newtonsoft.Json;

namespace CaltaNia.Models
{
    public class BankInfo
    {
        [JsonProperty("bankName")]
        public string BankName;

        [JsonProperty("bankCountryCode")]
        public string BankCountryCode;

        [JsonProperty("bankCountryName")]
        public string BankCountryName;
    }
}
