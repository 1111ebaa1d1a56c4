// Stand-in for Xamarin.Essentials.FileSystem: the cache folder is cache/ under the data folder.
using System.IO;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string CacheDirectory
        {
            get
            {
                var path = Path.Combine(DataFolder.Path, "cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
