// Stand-in for the phone's app data folder: env CALTANIA_HOME, or ~/.caltania, created on demand.
using System;
using System.IO;

namespace Plugins
{
    static class DataFolder
    {
        internal static string Path
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("CALTANIA_HOME");
                if (string.IsNullOrEmpty(path))
                    path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".caltania");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
