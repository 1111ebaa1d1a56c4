/*
 * Newtonsoft.Json model for an error wrapper whose outer fields stay untyped objects, while Value
 * carries the error code and message.
 */
using Newtonsoft.Json;

namespace CaltaNia.Models
{
    public class TokenErr
    {
        [JsonProperty("contentType")]
        public object ContentType { get; set; }

        [JsonProperty("serializerSettings")]
        public object SerializerSettings { get; set; }

        [JsonProperty("statusCode")]
        public object StatusCode { get; set; }

        [JsonProperty("value")]
        public TokenErrValue Value { get; set; }
    }

    public class TokenErrValue
    {
        /// <summary>
        /// ErrorCode is an int, so it reads 0 when the error_code key is missing.
        /// </summary>
        [JsonProperty("error_code")]
        public int ErrorCode { get; set; }

        [JsonProperty("error_message")]
        public string ErrorMessage { get; set; }
    }
}
