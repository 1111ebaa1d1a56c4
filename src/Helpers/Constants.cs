/*
 * Central store of app-wide settings: service addresses, header names and values, fixed product
 * labels, loyalty thresholds, document links and device-derived strings. Most members are mutable
 * static fields. Several are computed from others when the class is first used, so their
 * declaration order decides what each initializer sees.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.GoogleMaps;

namespace CaltaNia.Helpers
{
    public static class Constants
    {
        public const string DateTimeFullFormat = "dd.MM.yyyy HH:mm:ss";
        public const string AppNameForBarrel = "CaltaNia";
        public const string GoogleMapsApiKey = "YOUR_GOOGLE_MAPS_API_KEY";

        public static string WebServiceUrl = "https://backend.example"; //Продуктовая

        public static string WebServiceUrlDev = "https://dev1.example/"; //Тестовая
        public static string WebServiceUrlDevPr = "https://dev2.example/"; //Тестовая предпродуктовая
        public static string[] WebServiceUrlPool = new string[] {"https://backend.example"};

        /// <summary>
        /// Computed once from WebServiceUrl when the type initializes, which works only because it
        /// is declared after it. Reassigning WebServiceUrl later leaves this value unchanged.
        /// TrimEnd keeps a single separator, so a base ending in / still gives .../token.
        /// </summary>
        public static string TokenUrl = $"{WebServiceUrl.TrimEnd('/')}/token";

        public static string AuthorizationHeader = "Authorization";
        public static string Bearer = "Bearer";

        public static string InfoUrl = "http://info.example";

        public static string HotLine = "88000000000";

        public static string ActiveCard = "Active";

        public static string ContentType = "application/json";
        public static string ContentTypeHeader = "Content-Type";
        public static string DateFormat = "MM-dd-yyyy";
        public static int TransactionsMainPage = 10;

        public static string ProductCorrection = "Ручная корректировка";
        public static string ProductCharity = "Перевод бонусов";
        public static string ProductGift = "Начисление экстра-бонусов";
        public static string ProductCashback = "Бонусы Банка Зенит";
        public static string SrFilesHeader = "serviceRequestId";
        public static string GasStationId = "gasStationId";
        public static string CardNumberHeader = "cardNum";
        public static string TatCharityCard = "00000000000000001";

        //время работы локального кэша с сервера в днях
        public static double WsDataExpireDays = 1.0;

        public static double HttpTimeoutSecs = 5;

        public static double GoldThreshold = 5000.0;
        public static double PlatinumThreshold = 15000.0;

        public static string SilverPercent = "1.5%";
        public static string GoldPercent = "3%";
        public static string PlatinumPercent = "5%";
        public static string ApiVersionHeader = "api-version";
        public static string ApiVersionValue = "3";
        public static string DeviceIdHeader = "deviceId";
        public static string ImageFormatValue = "bmp,webp,heic,jpeg,gif,tiff,png,jpg";

        public static string Policy = "https://club.example/img/Regulations.pdf";
        public static string Politics = "https://club.example/img/Politics.pdf";
        public static string PublicOfer = "https://club.example/img/offer.pdf";
        public static string CharitySite = "https://charity.example/fund";
        public static string LoyaltyRules = "https://info.example/club/program_rules";
        public static string SmsRegNumber = "+7(900)000-00-00";

        public static Position defPos = new Position(59.93863, 30.31413);
        /// <summary>
        /// iOS reports the build number and other platforms the version string, so values are not
        /// comparable across platforms.
        /// </summary>
        public static string AppVersion =
            Device.RuntimePlatform == "iOS" ? VersionTracking.CurrentBuild : VersionTracking.CurrentVersion;

        /// <summary>
        /// Reads AppVersion, so it must stay declared after it; a field declared later would still
        /// be null here.
        /// </summary>
        public static string UserAgent =
            $"{DeviceInfo.Manufacturer}/{DeviceInfo.Model} {DeviceInfo.Platform}/{DeviceInfo.VersionString} {AppNameForBarrel}/{AppVersion}";

        /// <summary>
        /// Key passed to HmacSha256Digest by GetDataSignature; any change alters every signature
        /// produced.
        /// </summary>
        internal static string HmacSecret = "YOUR_HMAC_SECRET";
        internal static string DataSig = "dataSig";
    }
}
