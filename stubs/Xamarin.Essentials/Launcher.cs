// Stand-in for Xamarin.Essentials.Launcher, OpenFileRequest and ReadOnlyFile: prints the address or file the phone would open.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Both overloads only print; Xamarin.Essentials hands the address or file to another app.
    /// </summary>
    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine($"[device] open: {uri}");
            return Task.CompletedTask;
        }

        public static Task OpenAsync(OpenFileRequest request)
        {
            Console.WriteLine($"[device] open file: {request.File.FullPath}");
            return Task.CompletedTask;
        }
    }

    public class OpenFileRequest
    {
        public ReadOnlyFile File { get; set; }
    }

    public class ReadOnlyFile
    {
        public ReadOnlyFile(string fullPath)
        {
            FullPath = fullPath;
        }

        internal string FullPath { get; }
    }
}
