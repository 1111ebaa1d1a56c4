/*
 * Gives API callers their connection settings: the base service address from Constants, the user's
 * login, id and JSON settings from Settings, and an HttpClient whose Accept header asks for the
 * configured content type.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using CaltaNia.Interfaces;

namespace CaltaNia.Helpers
{
    public class ApiOptions : IApiOptions
    {
        static HttpClient _httpClient;

        public ApiOptions()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            // The client is static, so each new ApiOptions replaces the one that every instance
            // returns; the TLS 1.2 setting above applies to the whole process.
            _httpClient = new HttpClient(new HttpClientHandler());
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(Constants.ContentType));
        }

        public Uri GetApiUrl()
        {
            return new Uri(Constants.WebServiceUrl);
        }

        public string GetUserLogin()
        {
            return Settings.Login;
        }

        public JsonSerializerSettings GetJsonSettings()
        {
            return Settings.JsonSettings;
        }

        public string GetUserId()
        {
            return Settings.UserId;
        }

        /// <summary>
        /// Клиент GetAsync(url), PostAsync(url, content) и т.д.
        /// </summary>
        public HttpClient GetHttpClient()
        {
            return _httpClient;
        }
    }
}
