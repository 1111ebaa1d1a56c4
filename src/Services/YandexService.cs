/*
 * Implements IYandexMetrica by forwarding every member to YandexMetrica.Implementation, adding no
 * logic of its own. Callers can depend on the interface while the static implementation does the
 * actual reporting, location handling, buffering and profile work.
 */
using YandexMetricaPCL;

namespace CaltaNia.Services
{
    public class YandexService : IYandexMetrica

    {
        /// <summary>
        /// Read on every call rather than stored, so each call uses whatever
        /// YandexMetrica.Implementation holds at that moment.
        /// </summary>
        IYandexMetrica YandexImplementation => YandexMetrica.Implementation;

        public void ReportEvent(string message)
        {
            YandexImplementation.ReportEvent(message);
        }

        public void ReportEvent(string message, System.Collections.IDictionary parameters)
        {
            YandexImplementation.ReportEvent(message,parameters);
        }

        public void ReportError(string message, System.Exception exception)
        {
            YandexImplementation.ReportError(message,exception);
        }

        public void SetLocationTracking(bool enabled)
        {
            YandexImplementation.SetLocationTracking(enabled);
        }

        public void SetLocation(Coordinates coordinates)
        {
            YandexImplementation.SetLocation(coordinates);
        }

        public void SendEventsBuffer()
        {
            YandexImplementation.SendEventsBuffer();
        }

        public void SetStatisticsSending(bool enabled)
        {
            YandexImplementation.SetStatisticsSending(enabled);
        }

        public void ReportRevenue(YandexAppMetricaRevenue revenue)
        {
            YandexImplementation.ReportRevenue(revenue);
        }

        /// <summary>
        /// The callback gets the device ID string and a nullable error; this wrapper passes it
        /// through without handling either.
        /// </summary>
        public void RequestAppMetricaDeviceID(System.Action<string, YandexAppMetricaRequestDeviceIDError?> action)
        {
            YandexImplementation.RequestAppMetricaDeviceID(action);
        }

        public void SetUserProfileID(string userProfileId)
        {
            YandexImplementation.SetUserProfileID(userProfileId);
        }

        public void ReportUserProfile(YandexMetricaUserProfile userProfile)
        {
            YandexImplementation.ReportUserProfile(userProfile);
        }

        /// <summary>
        /// Both version properties also read through to the implementation on every access.
        /// </summary>
        public string LibraryVersion { get => YandexImplementation.LibraryVersion; }

        public int LibraryApiLevel { get => YandexImplementation.LibraryApiLevel; }
    }
}
