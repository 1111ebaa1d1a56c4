/*
 * Declares a generic asynchronous request contract that returns an ApiResponse wrapped around the
 * typed result.
 */
using CaltaNia.Helpers;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace CaltaNia.Interfaces
{
    public interface IRestQuery
    {
        /// <summary>
        /// Only the resource and HTTP method are required; the rest default to null content, no
        /// encoding, no headers, no forced refresh and a typeInvoke of 2.
        /// </summary>
        Task<ApiResponse<T>> ExecuteAsync<T>(string resource, HttpMethod method, object content = null, bool isEncoded = false, Dictionary<string, string> headers = null, bool forceRefresh = false, int typeInvoke = 2);
    }
}
