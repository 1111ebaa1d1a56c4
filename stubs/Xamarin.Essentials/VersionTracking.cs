// Stand-in for Xamarin.Essentials.VersionTracking: launches are recorded, one version a line, in versions.txt under the data folder.
using System.IO;
using System.Linq;

namespace Xamarin.Essentials
{
    public static class VersionTracking
    {
        static string trackedFolder;
        static bool isFirstLaunchForCurrentVersion;

        public static string CurrentVersion => "1.0";

        public static string CurrentBuild => "1";

        /// <summary>
        /// True when the current version had not been recorded before this run's Track.
        /// </summary>
        public static bool IsFirstLaunchForCurrentVersion
        {
            get
            {
                Track();
                return isFirstLaunchForCurrentVersion;
            }
        }

        /// <summary>
        /// Records this launch once a run (per data folder).
        /// </summary>
        public static void Track()
        {
            var folder = DataFolder.Path;
            if (trackedFolder == folder)
                return;
            var file = Path.Combine(folder, "versions.txt");
            var versions = File.Exists(file) ? File.ReadAllLines(file) : new string[0];
            isFirstLaunchForCurrentVersion = !versions.Contains(CurrentVersion);
            File.AppendAllLines(file, new[] { CurrentVersion });
            trackedFolder = folder;
        }
    }
}
