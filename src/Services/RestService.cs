/*
 * Runs the app's HTTP calls through one configured HttpClient, uses a MonkeyCache barrel as the
 * response cache, and keeps the bearer and refresh tokens in SecureStorage. ExecuteAsync builds a
 * cache key and may answer a GET from the barrel; otherwise GenerateRequest builds the request,
 * which is sent with the stored token. A 401 then leads to a logout, one token refresh and retry,
 * or no action, depending on the path and typeInvoke. ProceedResponse turns each real or made-up
 * response into an ApiResponse, caching successful data and parsing error bodies.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using MonkeyCache.FileStore;
using Newtonsoft.Json;
using CaltaNia.Extensions;
using CaltaNia.Helpers;
using CaltaNia.Interfaces;
using CaltaNia.Models;
using CaltaNia.Services.Interfaces;
using CaltaNia.Views;
using Plugin.Connectivity;
using Prism.Ioc;
using Prism.Navigation;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CaltaNia.Services
{
    public class RestService : IRestQuery
    {
        private readonly IApiOptions options;
        private readonly string _login;
        private readonly string _userId;
        private readonly JsonSerializerSettings _jsonSettings;
        private readonly HttpClient _httpClient;

        /// <summary>
        /// The client is configured once from options. The timeout of 200000 ms is 200 seconds;
        /// when it expires, SendAsync throws TaskCanceledException and ExecuteAsync reports
        /// ServiceUnavailable.
        /// </summary>
        public RestService(IApiOptions options, IDevice device)
        {
            this.options = options;
            _login = options.GetUserLogin();
            _jsonSettings = options.GetJsonSettings();
            _userId = options.GetUserId();
            _httpClient = options.GetHttpClient();
            _httpClient.BaseAddress = options.GetApiUrl();
            _httpClient.Timeout = System.TimeSpan.FromMilliseconds(200000);
            _httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", Constants.UserAgent);
            _httpClient.DefaultRequestHeaders.TryAddWithoutValidation(Constants.ApiVersionHeader, Constants.ApiVersionValue);
            _httpClient.DefaultRequestHeaders.TryAddWithoutValidation(Constants.DeviceIdHeader, device.GetIdentifier());
        }

        /// <summary>
        /// Returns null rather than an ApiResponse when a 401 on the token path causes a logout.
        /// typeInvoke 3 marks a request that has already been retried once.
        /// </summary>
        public async Task<ApiResponse<T>> ExecuteAsync<T>(string resource, HttpMethod method, object content = null, bool isEncoded = false,
            Dictionary<string, string> headers = null, bool forceRefresh = false, int typeInvoke = 2)
        {

            // The key is the resource, then the serialized body, then each extra header. The same
            // path with a different body or header value therefore gets a separate entry. The
            // bearer token, which is set on the default headers, is not part of the key.
            var cacheKey = resource + (content == null ? null : content.ToStringContent(_jsonSettings));
            if (headers != null)
            {
                foreach (var item in headers)
                {
                    cacheKey += "/" + item.Key + " : " + item.Value + ", ";
                }
            }
            // The barrel is checked for every method, but only a GET with forceRefresh false may
            // return the cached value. NoContent or ServiceUnavailable from the check means there
            // is no usable entry.
            var resultCheckDataInBarrel = CheckDataInBarrel<T>(cacheKey);
            if (method == HttpMethod.Get && resultCheckDataInBarrel.Code == HttpStatusCode.OK && forceRefresh == false)
                return resultCheckDataInBarrel;

            using (var apiRequest = GenerateRequest(resource, method, content, isEncoded, headers))
            {
                HttpResponseMessage response;

                try
                {
                    // Offline requests are never sent. The else branch creates a BadRequest with
                    // no content, so ProceedResponse reports a failure with no data.
                    if (CrossConnectivity.Current.IsConnected)
                    {
                        // The token is read synchronously and set on the shared client's default
                        // headers, so it stays on later requests even after the store becomes
                        // empty.
                        var tokenstr = SecureStorage.GetAsync("TokenApi").Result;
                        if (tokenstr != null)
                        {
                            _httpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue(Constants.Bearer, tokenstr);
                        }

                        response = await _httpClient.SendAsync(apiRequest);

                        // A 500 counts as an auth failure only on the refresh path, where it lands
                        // in scenario 1.
                        if (response.StatusCode == HttpStatusCode.Unauthorized || (resource == ApiPath.Token.RefreshToken && response.StatusCode == HttpStatusCode.InternalServerError))
                        {
                            var apiService = Prism.PrismApplicationBase.Current.Container.Resolve<IApiService>();
                            int inScenario = 2;

                            // Scenario 0 is the login path, 1 is the refresh path and 2 is any
                            // other path. Scenario 1 has no case, so its response goes on to
                            // ProceedResponse like any other response.
                            if (resource == ApiPath.Token.GetToken)
                            {
                                inScenario = 0;
                            }
                            else if (resource == ApiPath.Token.RefreshToken)
                            {
                                inScenario = 1;
                            }

                            switch (inScenario)
                            {
                                case 0: //Произошла ошибка при авторизации
                                    if (typeInvoke == 1 || typeInvoke == 2)
                                    {
                                        // Logout clears both tokens and the whole barrel, then
                                        // resets navigation on the main thread. The null returned
                                        // below reaches the original caller.
                                        var navigationService = Prism.PrismApplicationBase.Current.Container.Resolve<INavigationService>();
                                        Settings.IsAuth = false;
                                        SecureStorage.Remove("TokenApi");
                                        SecureStorage.Remove("TokenRefresh");
                                        Barrel.Current.EmptyAll();
                                        MainThread.BeginInvokeOnMainThread(() =>
                                        {
                                            navigationService.NavigateAsync("/LoginPage");
                                            Application.Current.MainPage = new LoginPage();
                                        });
                                        return null;
                                    }
                                    break;
                                case 2:
                                    // A request already retried after a refresh is not refreshed
                                    // again, so a second 401 is answered as it is.
                                    if (typeInvoke == 3)
                                        break;

                                    var resultJwt = SecureStorage.GetAsync("TokenApi").Result;
                                    var resultRefresh = SecureStorage.GetAsync("TokenRefresh").Result;

                                    // This calls back into this service through the resolved
                                    // IApiService. A 401 or 500 on that call falls into scenario
                                    // 1, so it cannot start another refresh.
                                    var refreshResponse = await apiService.AuthService().RefreshToken(resultJwt, resultRefresh);

                                    // If the refresh fails, the switch breaks and the original 401
                                    // response is processed and returned. If it succeeds without
                                    // data, the old tokens stay in place and the retry still runs.
                                    if (refreshResponse.Success)
                                    {
                                        if (refreshResponse.Data != null)
                                        {
                                            await SecureStorage.SetAsync("TokenApi", refreshResponse.Data?.AccessToken);
                                            await SecureStorage.SetAsync("TokenRefresh", refreshResponse.Data?.RefreshToken);
                                        }
                                        // The retry passes typeInvoke 3, so it is tried once.
                                        return await ExecuteAsync<T>(resource, method, content, isEncoded, headers, forceRefresh, 3);
                                    }
                                    break;
                            }
                        }

                    }
                    else
                    {
                        response = new HttpResponseMessage()
                        {
                            StatusCode = HttpStatusCode.BadRequest,
                            Content = null
                        };
                    }
                }
                catch (System.Exception ex) when (ex is HttpRequestException && ex.InnerException is SocketException || ex is System.Threading.Tasks.TaskCanceledException)
                {
                    // Only socket-level request failures and cancellations, including the timeout,
                    // become ServiceUnavailable. Any other exception propagates out of
                    // ExecuteAsync.
                    ex.RecordException();
                    response = new HttpResponseMessage()
                    {
                        StatusCode = HttpStatusCode.ServiceUnavailable,
                        ReasonPhrase = ex.Message
                    };
                }

                return await ProceedResponse<T>(response, cacheKey, headers);
            }
        }

        /// <summary>
        /// Offline, an existing entry is returned even if it has expired; online, only an unexpired
        /// entry is returned. OK means usable data, NoContent means no usable entry, and
        /// ServiceUnavailable means the barrel threw.
        /// </summary>
        private ApiResponse<T> CheckDataInBarrel<T>(string cacheKey)
        {
            try
            {
                if (!CrossConnectivity.Current.IsConnected && Barrel.Current.Exists(cacheKey))
                {
                    return new ApiResponse<T>
                    {
                        Code = HttpStatusCode.OK,
                        Data = Barrel.Current.Get<T>(cacheKey)
                    };
                }

                if (!Barrel.Current.IsExpired(cacheKey))
                {
                    return new ApiResponse<T>
                    {
                        Code = HttpStatusCode.OK,
                        Data = Barrel.Current.Get<T>(cacheKey)
                    };
                }
            }
            catch (System.Exception e)
            {
                e.RecordException();
                return new ApiResponse<T> { Code = HttpStatusCode.ServiceUnavailable, Message = e.Message };
            }

            return new ApiResponse<T> { Code = HttpStatusCode.NoContent };
        }

        private HttpRequestMessage GenerateRequest(string resource, HttpMethod method, object content = null, bool isEncoded = false,
            Dictionary<string, string> headers = null)
        {
            headers ??= new Dictionary<string, string>();

            var apiRequest = new HttpRequestMessage(method, resource);

            void AddHeader(string key, string value)
            {
                // Headers with an empty or null key or value are skipped, so a null date or order
                // id simply leaves that header off.
                if (!(string.IsNullOrEmpty(key) || string.IsNullOrEmpty(value)))
                    apiRequest.Headers.Add(key, value);
            }

            if (headers != null)
            {
                foreach (var header in headers)
                    AddHeader(header.Key, header.Value);
            }

            // Without isEncoded the object is serialized to JSON. With isEncoded the object must
            // already be a FormUrlEncodedContent, because the cast throws for any other type.
            if (content != null && !isEncoded)
                apiRequest.Content =
                    content.ToStringContent(_jsonSettings);
            else if (content != null & isEncoded)
                apiRequest.Content = (FormUrlEncodedContent)content;

            return apiRequest;
        }

        /// <summary>
        /// Builds the result from the status code and reason phrase, using a fixed fallback message
        /// when the phrase is null. A missing or blank body returns early, with no data, no RawJson
        /// and no cache change.
        /// </summary>
        private async Task<ApiResponse<T>> ProceedResponse<T>(HttpResponseMessage response, string cacheKey, Dictionary<string, string> headers = null)
        {

            var apiResponse = new ApiResponse<T>
            {
                Code = response.StatusCode,
                Message = response.ReasonPhrase ?? "Данные не получены"
            };

            string jsonResponse = string.Empty;

            if (response.Content != null)
            {
                jsonResponse = await response.Content.ReadAsStringAsync();
            }

            if (string.IsNullOrWhiteSpace(jsonResponse))
            {
                return apiResponse;
            }
            try
            {
                // On success the old entry is emptied before parsing, so a body that fails to
                // parse still removes the stale copy. New data expires after
                // Constants.WsDataExpireDays days.
                if (apiResponse.Success)
                {
                    Barrel.Current.Empty(cacheKey);
                    apiResponse.Data = JsonConvert.DeserializeObject<T>(jsonResponse, _jsonSettings);
                    Barrel.Current.Add(cacheKey, apiResponse.Data, System.TimeSpan.FromDays(Constants.WsDataExpireDays));
                }
                else
                {
                    // The same error JSON is parsed twice, once into each error shape.
                    apiResponse.Error = JsonConvert.DeserializeObject<TokenErr>(jsonResponse, _jsonSettings);
                    apiResponse.ErrorShort = JsonConvert.DeserializeObject<TokenErrValue>(jsonResponse, _jsonSettings);
                }
            }
            catch (System.Exception ex)
            {
                // Parse failures are not thrown to the caller; the exception text becomes both
                // Message and the error value.
                ex.RecordException();
                apiResponse.Message = ex.Message;
                apiResponse.Error = new TokenErr { Value = new TokenErrValue { ErrorMessage = ex.Message } };
            }
            // RawJson is set whenever a non-blank body was read, whether parsing succeeded or not.
            apiResponse.RawJson = jsonResponse;
            return apiResponse;
        }
    }
}
