// Stand-in for YandexMetricaPCL: the analytics interface the app implements, its shared implementation (events printed, the rest kept quiet) and the types it names.
using System;
using System.Collections;
using Newtonsoft.Json;

namespace YandexMetricaPCL
{
    public interface IYandexMetrica
    {
        void ReportEvent(string message);

        void ReportEvent(string message, IDictionary parameters);

        void ReportError(string message, Exception exception);

        void SetLocationTracking(bool enabled);

        void SetLocation(Coordinates coordinates);

        void SendEventsBuffer();

        void SetStatisticsSending(bool enabled);

        void ReportRevenue(YandexAppMetricaRevenue revenue);

        void RequestAppMetricaDeviceID(Action<string, YandexAppMetricaRequestDeviceIDError?> action);

        void SetUserProfileID(string userProfileId);

        void ReportUserProfile(YandexMetricaUserProfile userProfile);

        string LibraryVersion { get; }

        int LibraryApiLevel { get; }
    }

    public static class YandexMetrica
    {
        public static IYandexMetrica Implementation { get; } = new ConsoleMetrica();
    }

    class ConsoleMetrica : IYandexMetrica
    {
        /// <summary>
        /// Events are printed to the console and not sent to AppMetrica.
        /// </summary>
        public void ReportEvent(string message)
        {
            Console.WriteLine($"[metrica] event: {message}");
        }

        public void ReportEvent(string message, IDictionary parameters)
        {
            Console.WriteLine($"[metrica] event: {message} {JsonConvert.SerializeObject(parameters)}");
        }

        /// <summary>
        /// The error is dropped here, whereas the library reports it.
        /// </summary>
        public void ReportError(string message, Exception exception)
        {
        }

        public void SetLocationTracking(bool enabled)
        {
        }

        public void SetLocation(Coordinates coordinates)
        {
        }

        public void SendEventsBuffer()
        {
        }

        public void SetStatisticsSending(bool enabled)
        {
        }

        public void ReportRevenue(YandexAppMetricaRevenue revenue)
        {
        }

        /// <summary>
        /// The callback is never invoked, so neither a device ID nor an error comes back.
        /// </summary>
        public void RequestAppMetricaDeviceID(Action<string, YandexAppMetricaRequestDeviceIDError?> action)
        {
        }

        public void SetUserProfileID(string userProfileId)
        {
        }

        public void ReportUserProfile(YandexMetricaUserProfile userProfile)
        {
        }

        /// <summary>
        /// These are fixed values, not the library's real version or API level.
        /// </summary>
        public string LibraryVersion => "1.0";

        public int LibraryApiLevel => 1;
    }

    public class YandexMetricaConfig
    {
        /// <summary>
        /// The API key is ignored.
        /// </summary>
        public YandexMetricaConfig(string apiKey)
        {
        }

        public bool InstalledAppCollecting { get; set; }

        public bool CrashReporting { get; set; }

        public bool LocationTracking { get; set; }

        public bool Logs { get; set; }

        public bool StatisticsSending { get; set; }

        public bool HandleFirstActivationAsUpdate { get; set; }
    }

    public interface IYandexMetricaUserProfileUpdate
    {
        object Native { get; }
    }

    public class Coordinates
    {
    }

    public class YandexAppMetricaRevenue
    {
    }

    public class YandexMetricaUserProfile
    {
    }

    public enum YandexAppMetricaRequestDeviceIDError
    {
    }
}
