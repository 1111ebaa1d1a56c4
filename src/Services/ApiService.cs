/*
 * Groups the REST calls into small builder classes that all send through the one IRestQuery given
 * to ApiService. ApiService is a factory: each accessor returns a new builder, so callers chain
 * calls such as AuthService().GetToken(...) without keeping builders around. Each builder method
 * only shapes a request (path, HTTP method, body, encoding flag, extra headers, cache-bypass flag
 * and, for token calls, an invoke type) and returns the ExecuteAsync task unawaited. Signed calls
 * pass their payload to DataSignatureHelper and send the result in the Constants.DataSig header.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CaltaNia.Helpers;
using CaltaNia.Interfaces;
using CaltaNia.Models;
using CaltaNia.Services.Interfaces;

namespace CaltaNia.Services
{
    public class ApiService : IApiService
    {
        /// <summary>
        /// Every builder created here shares this same IRestQuery instance.
        /// </summary>
        readonly IRestQuery _restQuery;

        public ApiService(IRestQuery restQuery) => _restQuery = restQuery;


        public ClientServiceBuilder ClientService()
        {
            return new ClientServiceBuilder(_restQuery);
        }

        public AuthServiceBuilder AuthService()
        {
            return new AuthServiceBuilder(_restQuery);
        }

        public GasStationServiceBuilder GasStationService()
        {
            return new GasStationServiceBuilder(_restQuery);
        }

        public ServiceRequestBuilder ServiceRequest()
        {
            return new ServiceRequestBuilder(_restQuery);
        }

        public PromotionServiceBuilder PromotionService()
        {
            return new PromotionServiceBuilder(_restQuery);
        }

        public LogServiceBuilder LogService()
        {
            return new LogServiceBuilder(_restQuery);
        }

        public RegistrationServiceBuilder RegistrationService()
        {
            return new RegistrationServiceBuilder(_restQuery);
        }
    }

    public class AuthServiceBuilder : BaseBuilder
    {
        public AuthServiceBuilder(IRestQuery restQuery) : base(restQuery) { }

        /// <summary>
        /// Signs every property of the serialized user but posts only three of them as a form body.
        /// typeInvoke goes on to RestService, where a 401 on this path with typeInvoke 1 or 2 logs
        /// the user out and yields null, while the default 0 hands the error response back to the
        /// caller.
        /// </summary>
        public Task<ApiResponse<Token>> GetToken(UserDto user, int typeInvoke = 0)
        {
            var dictionary = new Dictionary<string, object>();
            // Serializing to JSON first makes the signed keys follow the serializer's property
            // names. Those names must include username, password and login_method, because the
            // indexers below are dereferenced with no null check.
            var jObject = Newtonsoft.Json.Linq.JObject.Parse(Newtonsoft.Json.JsonConvert.SerializeObject(user));
            foreach (var item in jObject)
            {
                dictionary.Add(item.Key, item.Value ?? null);
            }
            var sig = DataSignatureHelper.GetDataSignature(dictionary);

            var header = new Dictionary<string, string> { { Constants.DataSig, sig } };
            // This is sent with isEncoded true, so RestService sends the FormUrlEncodedContent as
            // it is rather than as JSON.
            var content = new System.Net.Http.FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("username", jObject["username"].ToString()),
                new KeyValuePair<string, string>("password", jObject["password"].ToString()),
                new KeyValuePair<string, string>("login_method", jObject["login_method"].ToString())
            });
            return RestQuery.ExecuteAsync<Token>(ApiPath.Token.GetToken, System.Net.Http.HttpMethod.Post, content,
                true, header, false, typeInvoke);
        }

        /// <summary>
        /// Because this path is not one of the token paths RestService checks for, a 401 here goes
        /// through the refresh-and-retry path like any ordinary call.
        /// </summary>
        public Task<ApiResponse<bool>> RevokeToken(string token)
        {
            var content = new System.Net.Http.FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("refreshToken", token)
            });
            return RestQuery.ExecuteAsync<bool>(ApiPath.Token.RevokeToken, System.Net.Http.HttpMethod.Delete, content,
                true, null, false, 2);
        }

        /// <summary>
        /// RestService calls this itself after a 401. This path has its own scenario there, so a
        /// 401 or 500 from it is returned as it is instead of starting another refresh, which stops
        /// the retry from recursing.
        /// </summary>
        public Task<ApiResponse<Token>> RefreshToken(string jwt, string refresh)
        {
            var content = new System.Net.Http.FormUrlEncodedContent(new[]
            {
                new KeyValuePair<string, string>("token", jwt),
                new KeyValuePair<string, string>("refreshToken", refresh)
            });
            return RestQuery.ExecuteAsync<Token>(ApiPath.Token.RefreshToken, System.Net.Http.HttpMethod.Post, content,
                true, null, false, 2);
        }
    }

    public class ClientServiceBuilder : BaseBuilder
    {
        public ClientServiceBuilder(IRestQuery restQuery) : base(restQuery) { }

        public Task<ApiResponse<bool>> BlockUnblockCard(string cardNum, string operation)
        {
            var pairs = new Dictionary<string, string>
            {
                {"cardNum", cardNum},
                {"operation", operation}
            };
            return RestQuery.ExecuteAsync<bool>(ApiPath.Client.BlockUnblockCard, System.Net.Http.HttpMethod.Put,
                 pairs, false, null, false);
        }

        /// <summary>
        /// With forceRefresh false, RestService may answer from the cache if the entry has not
        /// expired, or, when offline, if an entry exists at all.
        /// </summary>
        public Task<ApiResponse<System.Collections.ObjectModel.ObservableCollection<ClientInfo>>> GetClientInfo(bool forceRefresh = false)
        {
            return RestQuery.ExecuteAsync<System.Collections.ObjectModel.ObservableCollection<ClientInfo>>(ApiPath.Client.GetClientInfo, System.Net.Http.HttpMethod.Get, null, false, null, forceRefresh);
        }

        /// <summary>
        /// Writes the app version into the caller's own model before sending it as a JSON PATCH
        /// body, so the caller's object shows the change after the call.
        /// </summary>
        public Task<ApiResponse<bool>> SaveClientInfo(ClientInfo model)
        {
            model.AppVersion = "CaltaNia: " + Constants.AppVersion;
            return RestQuery.ExecuteAsync<bool>(ApiPath.Client.UpdateClientInfo, new System.Net.Http.HttpMethod("PATCH"), model, false);
        }

        /// <summary>
        /// The date range is sent as request headers, not in the body. Headers are part of the
        /// cache key, so each range gets its own cache entry. For example, with DateTo a and
        /// DateFrom b the key ends in "/DateTo : a, /DateFrom : b, ". A null date is left out of
        /// the request but is still written into the key.
        /// </summary>
        public Task<ApiResponse<System.Collections.ObjectModel.ObservableCollection<Transaction>>> GetTransactions(TransactionsParams model, bool forceRefresh = false)
        {
            var pairs = new Dictionary<string, string>
            {
                {"DateTo", model.DateTo},
                {"DateFrom", model.DateFrom},
            };
            return RestQuery.ExecuteAsync<System.Collections.ObjectModel.ObservableCollection<Transaction>>(ApiPath.Client.GetClientTransactions, System.Net.Http.HttpMethod.Get, null, false, pairs, forceRefresh);
        }

        /// <summary>
        /// This GET always skips the cached copy, so when offline it returns a failure response
        /// instead of older settings.
        /// </summary>
        public Task<ApiResponse<LoyaltySettings>> GetLoyaltySettings()
        {
            return RestQuery.ExecuteAsync<LoyaltySettings>(ApiPath.Client.GetLoyaltySettings, System.Net.Http.HttpMethod.Get, null, false, null, true);
        }

        /// <summary>
        /// forceRefresh only affects GET, so it changes nothing here. A successful reply is still
        /// stored in the cache under this request's key.
        /// </summary>
        public Task<ApiResponse<bool>> PointTransfer(PointTransferRequest request)
        {
            return RestQuery.ExecuteAsync<bool>(ApiPath.Points.PointTransfer, System.Net.Http.HttpMethod.Put, request, false, null, true);
        }

        /// <summary>
        /// Signs the stored card number and user id as an anonymous object and also sends the card
        /// number as a plain header. forceRefresh true means a new code is fetched on every call
        /// while online.
        /// </summary>
        public Task<ApiResponse<string>> GetClientQrCode()
        {
            var sig = DataSignatureHelper.GetDataSignature(new
            {
                cardNum = Settings.CardNum,
                operLogin = Settings.UserId
            });
            var headers = new Dictionary<string, string> { { "cardNum", Settings.CardNum }, { Constants.DataSig, sig } };
            return RestQuery.ExecuteAsync<string>(ApiPath.Client.GenerateQrCode, System.Net.Http.HttpMethod.Get, null, false, headers, true);
        }
    }



    public class GasStationServiceBuilder : BaseBuilder
    {
        public GasStationServiceBuilder(IRestQuery restQuery) : base(restQuery) { }

        /// <summary>
        /// This fixed network header is shared by the three calls below. It is also part of each
        /// cache key, so these entries are separate from any fetched without it.
        /// </summary>
        Dictionary<string, string> Headers { get; set; } = new Dictionary<string, string> { { "network", "VELDARIO" } };

        public Task<ApiResponse<System.Collections.ObjectModel.ObservableCollection<GasStationInfo>>> GetGasStationList(bool forceRefresh = false)
        {
            return RestQuery.ExecuteAsync<System.Collections.ObjectModel.ObservableCollection<GasStationInfo>>(ApiPath.GasStationInfo.GetGasStationList, System.Net.Http.HttpMethod.Get, null, false, Headers, forceRefresh);
        }

        public Task<ApiResponse<System.Collections.ObjectModel.ObservableCollection<ProductAtGasStation>>> GetProductListAtGasStation()
        {
            // Connectivity is passed as forceRefresh. Online, the cache is skipped and the list is
            // fetched again. Offline the flag is false, so a stored list is returned if the barrel
            // has one.
            return RestQuery.ExecuteAsync<System.Collections.ObjectModel.ObservableCollection<ProductAtGasStation>>(ApiPath.GasStationInfo.GetProductsAtGasStation, System.Net.Http.HttpMethod.Get, null, false, Headers, Plugin.Connectivity.CrossConnectivity.Current.IsConnected);
        }

        public Task<ApiResponse<System.Collections.ObjectModel.ObservableCollection<ProductInfo>>> GetProductTypeListAtGasStation()
        {
            return RestQuery.ExecuteAsync<System.Collections.ObjectModel.ObservableCollection<ProductInfo>>(ApiPath.GasStationInfo.GetProductList, System.Net.Http.HttpMethod.Get, null, false, Headers);
        }
    }

    public class LogServiceBuilder : BaseBuilder
    {
        public LogServiceBuilder(IRestQuery restQuery) : base(restQuery) { }

        public Task<ApiResponse<bool>> SaveDeviceInfo(DeviceInfoApp device)
        {
            return RestQuery.ExecuteAsync<bool>(ApiPath.Log.SaveDeviceInfoRequest, System.Net.Http.HttpMethod.Post, device);
        }
    }

    public class PromotionServiceBuilder : BaseBuilder
    {
        public PromotionServiceBuilder(IRestQuery restQuery) : base(restQuery) { }

        public Task<ApiResponse<System.Collections.ObjectModel.ObservableCollection<Discount>>> GetDiscount(bool forceRefresh = false)
        {
            return RestQuery.ExecuteAsync<System.Collections.ObjectModel.ObservableCollection<Discount>>(ApiPath.Promotions.GetDiscount, System.Net.Http.HttpMethod.Get, null, false, null, forceRefresh);
        }

        public Task<ApiResponse<System.Collections.ObjectModel.ObservableCollection<Promotions>>> GetPromotionsList(bool forceRefresh = false)
        {
            // Builds the same network header that GasStationServiceBuilder keeps in a property, so
            // this list is cached under that header.
            var headers = new Dictionary<string, string> { { "network", "VELDARIO" } };
            return RestQuery.ExecuteAsync<System.Collections.ObjectModel.ObservableCollection<Promotions>>(ApiPath.Promotions.GetPromotionsList, System.Net.Http.HttpMethod.Get, null, false, headers, forceRefresh);
        }

        public Task<ApiResponse<System.Collections.ObjectModel.ObservableCollection<Subscription>>> GetSubscription(bool forceRefresh = false)
        {
            return RestQuery.ExecuteAsync<System.Collections.ObjectModel.ObservableCollection<Subscription>>(ApiPath.Promotions.GetSubscription, System.Net.Http.HttpMethod.Get, null, false, null, forceRefresh);
        }

        public Task<ApiResponse<bool>> Order(OrderPoints content)
        {
            return RestQuery.ExecuteAsync<bool>(ApiPath.Promotions.Order, System.Net.Http.HttpMethod.Post, content);
        }

        public Task<ApiResponse<RegisterAnswer>> OrderSber(Order content)
        {
            return RestQuery.ExecuteAsync<RegisterAnswer>(ApiPath.Promotions.OrderSber, System.Net.Http.HttpMethod.Post, content);
        }

        /// <summary>
        /// The order id goes in a header on a POST with no body. Because it is a POST, the status
        /// is always fetched from the server and never from the cache.
        /// </summary>
        public Task<ApiResponse<OrderStatusExtended>> OrderStatusSber(string orderId)
        {
            var headers = new Dictionary<string, string> { { "orderId", orderId } };
            return RestQuery.ExecuteAsync<OrderStatusExtended>(ApiPath.Promotions.OrderStatusSber, System.Net.Http.HttpMethod.Post, null, false, headers);
        }

        public Task<ApiResponse<System.Collections.ObjectModel.ObservableCollection<StartContent>>> GetStartContent(bool forceRefresh = false)
        {
            return RestQuery.ExecuteAsync<System.Collections.ObjectModel.ObservableCollection<StartContent>>(ApiPath.Promotions.GetStartContent, System.Net.Http.HttpMethod.Get, null, false, null, forceRefresh);
        }
    }

    public class RegistrationServiceBuilder : BaseBuilder
    {
        public RegistrationServiceBuilder(IRestQuery restQuery) : base(restQuery) { }

        /// <summary>
        /// Handles both steps of phone checking. Without a code it signs only phoneNumber and
        /// runMode. With a non-blank code, the code is added to the signed body and also sent as a
        /// header. A code made only of whitespace counts as absent.
        /// </summary>
        public Task<ApiResponse<bool>> PhoneValidation(string phone, string validationCode = null)
        {

            var pairs = new Dictionary<string, object>
            {
                {"phoneNumber", phone},
                {"runMode", "Create"},
            };
            if (!string.IsNullOrWhiteSpace(validationCode))
            {
                pairs.Add("validationCode", validationCode);
            }
            // Signing happens after the optional add so that the signature covers the same keys
            // the JSON body carries.
            var sig = DataSignatureHelper.GetDataSignature(pairs);
            var header = new Dictionary<string, string> { { Constants.DataSig, sig } };
            if (!string.IsNullOrWhiteSpace(validationCode))
            {
                header.Add("validationCode", validationCode);
            }
            return RestQuery.ExecuteAsync<bool>(ApiPath.Registration.PhoneValidation, System.Net.Http.HttpMethod.Post, pairs, false, header);
        }

        /// <summary>
        /// Copies only the listed fields into a ClientInfoForUpdate, so the caller's ClientInfo is
        /// not changed, and stamps the app version. It then signs that exact object and posts it,
        /// and a successful reply carries a Token.
        /// </summary>
        public Task<ApiResponse<Token>> CreateClientInfo(ClientInfo clientInfo)
        {
            var body = new ClientInfoForUpdate
            {
                FirstName = clientInfo.FirstName,
                LastName = clientInfo.LastName,
                MiddleName = clientInfo.MiddleName,
                Email = clientInfo.Email,
                Phone = clientInfo.Phone,
                Mf = clientInfo.Mf,
                BirthDate = clientInfo.BirthDate,
                MailingFlag = clientInfo.MailingFlag,
                PushFlag = clientInfo.PushFlag,
                SmsFlag = clientInfo.SmsFlag,
                ValidationCode = clientInfo.ValidationCode,
                StreetAddress = clientInfo.StreetAddress,
                AppVersion = "CaltaNia: " + Constants.AppVersion
            };

            // The signed object is the same instance sent as the body, so a field added to it is
            // covered by both the signature and the body.
            var sig = DataSignatureHelper.GetDataSignature(body);
            var header = new Dictionary<string, string> { { Constants.DataSig, sig } };

            return RestQuery.ExecuteAsync<Token>(ApiPath.Registration.CreateClientInfo, System.Net.Http.HttpMethod.Post, body, false, header);
        }
    }
}
