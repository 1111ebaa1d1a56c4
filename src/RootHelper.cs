/*
 * Detects a rooted or jailbroken device, tells the user through an alert or a toast, then closes
 * the app. The returned bool says whether that shutdown path ran.
 */
using System;
using System.Threading.Tasks;
using Plugin.BreachDetector;
using Prism;
using Prism.Common;
using Prism.Ioc;
using CaltaNia.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

public static class RootHelper
{
    public static async Task<bool> CheckRoot(CaltaNia.Interfaces.IEnvironment environment, CaltaNia.Interfaces.IToast toast)
    {
        try
        {
            var isRoot = CrossBreachDetector.Current.IsRooted();
            // A null result is treated the same as not rooted.
            if (isRoot.HasValue && isRoot.Value)
            {
                var message = "Запуск приложения на данном устройстве запрещён: на вашем устройстве установлен jailbreak";
                // The default message names a jailbreak; on Android it is swapped for wording
                // about root access.
                if (DeviceInfo.Platform == DevicePlatform.Android)
                {
                    message = "Запуск приложения на данном устройстве запрещён: на вашем устройстве есть доступ к root";
                }

                // Without a main page no alert can be shown, so the code waits two seconds and
                // falls back to a toast.
                if (PrismApplicationBase.Current.MainPage == null)
                {
                    await Task.Delay(2000);
                    toast.ShowToast(message);
                }
                else
                {
                    await PrismApplicationBase.Current.MainPage.DisplayAlert(
                        "Ошибка загрузки приложения", message,  "OK");
                }
                
                // The alert is awaited, so the app closes only after the user dismisses it.
                environment.CloseApplication();
                return true;
            }

            return false;
        }
        catch (Exception e)
        {
            // Any failure is recorded and reported as not rooted, so startup continues.
            e.RecordException();
            return false;
        }
    }
}
