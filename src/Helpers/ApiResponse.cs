/*
 * Carries one API call's outcome: status, message, typed data, raw JSON and token error details.
 * Success is true only for 200 OK or 202 Accepted.
 */
using System.Net;
using CaltaNia.Models;

namespace CaltaNia.Helpers
{
    public class ApiResponse<T>
    {
        public HttpStatusCode Code { get; set; }
        public bool Success => Code == HttpStatusCode.OK || Code == HttpStatusCode.Accepted;
        public bool Forbidden => Code == HttpStatusCode.Forbidden;
        public string Message { get; set; }
        public T Data { get; set; }
        public string RawJson { get; set; }
        public TokenErr Error { get; set; }
        public TokenErrValue ErrorShort { get; set; }
    }
}
