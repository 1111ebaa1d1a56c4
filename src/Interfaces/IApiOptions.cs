using System;
using System.Net.Http;
using Newtonsoft.Json;

namespace CaltaNia.Interfaces
{
    /// <summary>
    /// Address, user, serializer settings and HTTP client the REST service works with.
    /// </summary>
    public interface IApiOptions
    {
        Uri GetApiUrl();
        string GetUserLogin();
        JsonSerializerSettings GetJsonSettings();
        string GetUserId();
        HttpClient GetHttpClient();
    }
}
