/*
 * Holds the relative endpoint paths the app calls, grouped by feature into structs that serve only
 * as containers for static fields. Most paths start with api/, while the Token group sits at the
 * root, and none has a leading slash. When Uri resolves such a path against a base address, it
 * replaces the base's last segment unless the base ends in a slash. Casing differs between entries
 * and is kept exactly as written.
 */
namespace CaltaNia.Helpers
{
    public static class ApiPath
    {
        /// <summary>
        /// Fields are static but neither readonly nor const, so any code can reassign a path at
        /// runtime and every later caller sees the change.
        /// </summary>
        public struct Client
        {
            public static string BlockUnblockCard = "api/blockunblockcard";
            public static string GasStationEstimation = "api/gasstationestimation";
            public static string GetBurnPoints = "api/GetBurnPoints";
            public static string GetClientInfo = "api/getclientinfo";
            public static string GetClientTransactions = "api/getclienttransactions";
            public static string GenerateQrCode = "api/GenerateQrCode";
            public static string UpdateClientInfo = "api/updateclientinfo";
            public static string GetUserSessions = "api/UserSessions";
            public static string ValidateSession = "api/ValidateSession";
            public static string GetLoyaltySettings = "api/GetLoyaltySettings";
        }

        public struct ServiceRequests
        {
            public static string CreateServiceRequest = "api/createservicerequest";
            public static string CreateServiceRequestAnon = "api/CreateServiceRequestAnon";
            public static string GetServiceRequests = "api/getservicerequest";
            public static string GetServiceRequestFiles = "api/getservicerequestfiles";
            public static string GetServiceRequestTypes = "api/getservicerequesttypes";
        }

        public struct Registration
        {
            public static string EmailValidation = "api/EmailValidation";
            public static string PhoneValidation = "api/PhoneValidation";
            public static string CreateClientInfo = "api/CreateClientInfo";
            public static string SaveDeviceInfoRequest = "api/SaveDeviceInfoRequest";
        }

        /// <summary>
        /// Same path as Registration.SaveDeviceInfoRequest, and MobileApp holds a lowercase
        /// spelling of it, so the three must be kept in step by hand if the endpoint moves.
        /// </summary>
        public struct Log
        {
            public static string SaveDeviceInfoRequest = "api/SaveDeviceInfoRequest";
        }

        public struct GasStationInfo
        {
            public static string GetGasStationList = "api/getgasstationlist";
            public static string GetGasStationListAnon = "api/GetGasStationListAnon";
            public static string GetProductList = "api/getproductlist";
            public static string GetProductsAtGasStation = "api/getproductsatgasstation";
        }

        public struct Promotions
        {
            public static string GetPromotionsList = "api/getpromotionslist";
            public static string GetDiscount = "api/GetDiscount";
            public static string GetStartContent = "api/GetStartContent";
            public static string GetSubscription = "api/GetSubscription";
            public static string ReferralCodeCheck = "api/ReferralCodeCheck";
            public static string GetReferalProgram = "api/GetReferalProgram";
            public static string PromoCodeCheck = "api/PromoCodeCheck";
            public static string Order = "api/Order";
            /// <summary>
            /// The Sber entries add a second segment under api/, unlike the rest of this group.
            /// </summary>
            public static string OrderSber = "api/Sber/Order";
            public static string OrderStatusSber = "api/Sber/OrderStatus";
        }

        public struct MobileApp
        {
            public static string SaveDeviceInfoRequest = "api/savedeviceinforequest";
            public static string GetMobileAppVersion = "api/GetMobileAppVersion";
        }

        public struct Points
        {
            public static string PointTransfer = "api/pointtransfer";
        }

        public struct SendMessage
        {
            public static string SendEmail = "api/sendemail";
            public static string SendSmsSimple = "api/SendSmsSimple";
        }

        /// <summary>
        /// GetToken matches Constants.TokenUrl, which builds the same address from WebServiceUrl on
        /// its own, so the two change together only if both are edited.
        /// </summary>
        public struct Token
        {
            public static string GetToken = "token";
            public static string RevokeToken = "token/revoke";
            public static string RefreshToken = "token/refresh";
        }
    }
}
