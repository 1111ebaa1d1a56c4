/*
 * Sends the same identity to Crashlytics and Analytics at launch, and provides the reporting
 * helper that other extensions call from their catch blocks. Both SetLaunchSettings overloads read
 * the user and push IDs from Settings, so those must be set before either runs.
 */
using System;
using CaltaNia.Helpers;
using CaltaNia.Interfaces;

namespace CaltaNia.Extensions
{
    public static class FirebaseExtensions
    {
        public static void SetLaunchSettings(this IFirebaseCrashlytics firebaseCrashlytics, string deviceId)
        {
            firebaseCrashlytics.SetUserId(Settings.UserId);
            firebaseCrashlytics.SetCustomKey("DeviceId", deviceId);
            firebaseCrashlytics.SetCustomKey("PushDeviceId", Settings.PushUserId);
        }

        public static void RecordException(this Exception exception)
        {
            // Any failure from reporting itself is swallowed, so calling this inside a catch never
            // throws a second exception.
            try
            {
                App.FirebaseCrashlytics.RecordException(exception);
            }
            catch
            {
            }
        }

        public static void SetLaunchSettings(this IFirebaseAnalytics firebaseAnalytics, string deviceId)
        {
            firebaseAnalytics.SetUserId(Settings.UserId);
            firebaseAnalytics.SetUserProperty("DeviceId", deviceId);

            firebaseAnalytics.SetUserProperty("PushDeviceId", Settings.PushUserId);
        }
    }
}
