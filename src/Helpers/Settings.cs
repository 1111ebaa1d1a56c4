/*
 * A static store for the app's persisted user and session values. Each property reads or writes
 * one key of the cross-platform settings plugin through AppSettings and falls back to a fixed
 * default when the key is absent. The class also builds a device description for a login, maps a
 * block-reason text to the action the UI should take, and flags hardware identifiers that need an
 * extra iOS margin. It also holds two Newtonsoft.Json serializer configurations.
 */
using Newtonsoft.Json;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using System;
using System.Globalization;
using CaltaNia.Models;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CaltaNia.Helpers
{
    public static class Settings
    {
        #region Setting Constants
        static readonly bool IsAuthDefault = false;
        static readonly decimal UserBonusDefault = 0;
        static readonly string LoginDefault = "";
        static readonly string CardNumDefault = "";
        static readonly string UserIdDefault = "";
        static readonly string PushUserIdDefault = "";
        /// <summary>
        /// Read back as the user name until one is saved, and again after ClearSettings.
        /// </summary>
        static readonly string UserNameDefault = "ФИО";
        static readonly string AppVersionDefault = "1";
        /// <summary>
        /// Evaluated once at type initialization, so until a value is stored, DateRefresh returns
        /// that moment rather than the current time.
        /// </summary>
        static readonly DateTime DateRefreshTokenDefault = DateTime.Now;
        static readonly bool IsPushSendDefault = false;
        static readonly bool IsImageSOpenDefault = false;

        /// <summary>
        /// These strings are the storage keys; renaming one leaves previously saved data under the
        /// old key, and the property then reads its default.
        /// </summary>
        const string IsAuthKey = "IsAuthKey";
        const string UserBonusKey = "UserBonusKey";
        const string LoginKey = "Login";
        const string CardNumKey = "CardNum";
        const string UserIdKey = "UserID";
        const string PushUserIdKey = "PushUserID";
        const string UserNameKey = "UserName";
        const string AppVersionKey = "AppVersion";
        const string DateRefreshTokenKey = "DateRefresh";
        const string IsPushSendKey = "IsPushSend";
        const string IsImageSOpenKey = "IsImageSOpen";

        /// <summary>
        /// Reads Application.Current.MainPage, so a main page must be set before the call, and its
        /// Height and Width are meaningful only after layout. AppVersion takes the build number on
        /// iOS and the version string elsewhere.
        /// </summary>
        public static DeviceInfoApp GetDeviceInfo(string login, string memberId, string deviceId, string loginMethod) => new DeviceInfoApp
        {
            Login = login,
            LoginMethod = loginMethod,
            MemberId = memberId,
            Source = "APP_VELDARIO",
            DeviceType = DeviceInfo.Idiom.ToString(),
            ModelBrowse = DeviceInfo.Manufacturer + " " + DeviceInfo.Model,
            Version = DeviceInfo.VersionString,
            ScrHeight = Application.Current.MainPage.Height.ToString(),
            ScrWidth = Application.Current.MainPage.Width.ToString(),
            AppVersion = Device.RuntimePlatform == "iOS" ? VersionTracking.CurrentBuild : VersionTracking.CurrentVersion,
            DeviceId = deviceId
        };
        #endregion

        #region Helpers
        /// <summary>
        /// Resolved on every access, so each property goes straight to the platform store with no
        /// caching in this class.
        /// </summary>
        static ISettings AppSettings => CrossSettings.Current;
        #endregion

        #region Settings
        /// <summary>
        /// Removes every stored key, after which each property returns its default value.
        /// </summary>
        public static void ClearSettings() => AppSettings.Clear();

        public static bool IsPushSend
        {
            get => AppSettings.GetValueOrDefault(IsPushSendKey, IsPushSendDefault);
            set => AppSettings.AddOrUpdateValue(IsPushSendKey, value);
        }

        public static bool IsImageSOpen
        {
            get => AppSettings.GetValueOrDefault(IsImageSOpenKey, IsImageSOpenDefault);
            set => AppSettings.AddOrUpdateValue(IsImageSOpenKey, value);
        }
        public static string AppVersion
        {
            get => AppSettings.GetValueOrDefault(AppVersionKey, AppVersionDefault);
            set => AppSettings.AddOrUpdateValue(AppVersionKey, value);
        }
        public static bool IsAuth
        {
            get => AppSettings.GetValueOrDefault(IsAuthKey, IsAuthDefault);
            set => AppSettings.AddOrUpdateValue(IsAuthKey, value);
        }
        public static DateTime DateRefresh
        {
            get => AppSettings.GetValueOrDefault(DateRefreshTokenKey, DateRefreshTokenDefault);
            set => AppSettings.AddOrUpdateValue(DateRefreshTokenKey, value);
        }
        public static string Login
        {
            get => AppSettings.GetValueOrDefault(LoginKey, LoginDefault);
            set => AppSettings.AddOrUpdateValue(LoginKey, value);
        }
        public static string CardNum
        {
            get => AppSettings.GetValueOrDefault(CardNumKey, CardNumDefault);
            set => AppSettings.AddOrUpdateValue(CardNumKey, value);
        }
        public static string UserId
        {
            get => AppSettings.GetValueOrDefault(UserIdKey, UserIdDefault);
            set => AppSettings.AddOrUpdateValue(UserIdKey, value);
        }
        public static string PushUserId
        {
            get => AppSettings.GetValueOrDefault(PushUserIdKey, PushUserIdDefault);
            set => AppSettings.AddOrUpdateValue(PushUserIdKey, value);
        }
        public static string UserName
        {
            get => AppSettings.GetValueOrDefault(UserNameKey, UserNameDefault);
            set => AppSettings.AddOrUpdateValue(UserNameKey, value);
        }
        public static decimal UserBonus
        {
            get => AppSettings.GetValueOrDefault(UserBonusKey, UserBonusDefault);
            set => AppSettings.AddOrUpdateValue(UserBonusKey, value);
        }
        #endregion
        #region UI
        /// <summary>
        /// Returns whether to proceed, a message to show and a phone number. Matching is exact and
        /// case-sensitive, so an unlisted or slightly different reason, including null, falls to
        /// the default and proceeds with no message.
        /// </summary>
        public static (bool NeedProceed, string message, string number) GetActionForReasonBlock(string tatReasonBlockMessage)
        {
            switch (tatReasonBlockMessage)
            {
                case "Просьба клиента": return (true, "", "");
                case "По обращению клиента в Банк": return (false, "", "");
                // NeedProceed is false and the number is empty here, so only the message
                // accompanies this outcome.
                case "Закрыта банковская карта":
                    return (false,
                         "Ваша карта заблокирована в связи с истечением срока действия. " + Environment.NewLine +
                         " Для выпуска новой карты нажмите Продолжить", "");

                // This case and the bank-demand case also return Constants.HotLine as the number
                // to go with the message.
                case "Служба безопасности": return (false,
                         "Ваша карта лояльности была заблокированна." + Environment.NewLine +
                         " Для получения подробной информации " + Environment.NewLine + " обратитесь по номеру телефона ", Constants.HotLine);
                case "По требованию банка":
                    return (false,
                         "Для получения подробной информации обратитесь в службу поддержки по номеру телефона",
                         Constants.HotLine);
                default: return (true, "", "");
            }
        }
        /// <summary>
        /// True only for an exact match with one of the listed hardware identifiers. i386 and
        /// x86_64 are the identifiers reported by simulators, so simulator runs also get the
        /// margin.
        /// </summary>
        public static bool MarginForIOS(string hardware)
        {
            switch (hardware)
            {
                case "iPhone10,3": return true;
                case "iPhone10,6": return true;
                case "iPhone11,2": return true;
                case "iPhone11,4": return true;
                case "iPhone11,6": return true;
                case "iPhone11,8": return true;
                case "iPhone12,1": return true;
                case "iPhone12,3": return true;
                case "iPhone12,5": return true;
                case "iPhone13,1": return true;
                case "iPhone13,2": return true;
                case "iPhone13,3": return true;
                case "iPhone13,4": return true;
                case "iPhone14,2": return true;
                case "iPhone14,3": return true;
                case "iPhone14,4": return true;
                case "iPhone14,5": return true;
                case "iPhone14,6": return true;
                case "i386": return true;
                case "x86_64": return true;
                default: return false;
            }
        }
        #endregion
        #region Settings JSON
        /// <summary>
        /// Dates use this fixed day-first pattern both ways. Properties that are null or equal to
        /// their type default are omitted, so a false, 0 or null field is absent from the output.
        /// Reference loops are skipped instead of throwing, and the culture is captured once at
        /// type initialization.
        /// </summary>
        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            DateFormatString = "dd.MM.yyyy HH:mm:ss",
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            DefaultValueHandling = DefaultValueHandling.Ignore,
            NullValueHandling = NullValueHandling.Ignore,
            Culture = CultureInfo.CurrentCulture,
            ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver(),
            Formatting = Formatting.Indented
        };

        /// <summary>
        /// Uses ISO dates converted to UTC; it shares most options with JsonSettings, but default
        /// values are written here.
        /// </summary>
        public static readonly JsonSerializerSettings IsoUtcJsonSerializerSettings = new JsonSerializerSettings
        {
            DateFormatHandling = DateFormatHandling.IsoDateFormat,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            ReferenceLoopHandling = JsonSettings.ReferenceLoopHandling,
            NullValueHandling = JsonSettings.NullValueHandling,
            Culture = JsonSettings.Culture,
            ContractResolver = JsonSettings.ContractResolver,
            Formatting = JsonSettings.Formatting
        };
        #endregion
    }
}
