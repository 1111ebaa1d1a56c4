namespace CaltaNia.Interfaces
{
    /// <summary>
    /// Platform analytics: events and user properties.
    /// </summary>
    public interface IFirebaseAnalytics
    {
        void LogEvent(string name);
        void SetUserId(string id);
        void SetUserProperty(string name, string value);
    }
}
