/*
 * Lets shared code drive the native crash reporter: switch collection on or off, send unsent
 * reports, tag reports with a user and custom keys, and record handled exceptions.
 */
using System;

namespace CaltaNia.Interfaces
{
    /// <summary>
    /// Platform crash reporting.
    /// </summary>
    public interface IFirebaseCrashlytics
    {
        void HandleUncaughtException(bool shouldThrowFormattedException);
        void SetCrashlyticsCollectionEnabled(bool enabled);
        void SendUnsentReports();
        void SetUserId(string identifier);
        void SetCustomKey(string key, string value);
        void RecordException(Exception exception);
    }
}
