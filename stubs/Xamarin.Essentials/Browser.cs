// Stand-in for Xamarin.Essentials.Browser: prints the address the phone's browser would open.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Both overloads only print the address, and the launch mode is ignored; Xamarin.Essentials
    /// opens the address in a browser.
    /// </summary>
    public static class Browser
    {
        public static Task OpenAsync(Uri uri)
        {
            return OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }

        public static Task OpenAsync(Uri uri, BrowserLaunchMode launchMode)
        {
            Console.WriteLine($"[device] browser: {uri}");
            return Task.CompletedTask;
        }
    }

    public enum BrowserLaunchMode
    {
        SystemPreferred
    }
}
