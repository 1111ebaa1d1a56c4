// Stand-in for Plugin.Media.CrossMedia: a photo pick gives the next image file, in name order, of the folder in env CALTANIA_PHOTOS, or null (a cancelled pick) when there is none.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation
    {
        static readonly string[] imageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".bmp", ".webp", ".heic" };

        string folder;
        string lastPicked;

        public Task<bool> Initialize() => Task.FromResult(true);

        /// <summary>
        /// The options are taken but not applied: the file is handed over as it is.
        /// </summary>
        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            var photos = Environment.GetEnvironmentVariable("CALTANIA_PHOTOS");
            if (string.IsNullOrEmpty(photos) || !Directory.Exists(photos))
                return Task.FromResult<MediaFile>(null);
            if (photos != folder)
            {
                folder = photos;
                lastPicked = null;
            }
            var next = Directory.GetFiles(photos)
                .Select(Path.GetFileName)
                .Where(name => imageExtensions.Contains(Path.GetExtension(name).ToLowerInvariant()))
                .OrderBy(name => name, StringComparer.Ordinal)
                .FirstOrDefault(name => lastPicked == null || string.CompareOrdinal(name, lastPicked) > 0);
            if (next == null)
                return Task.FromResult<MediaFile>(null);
            lastPicked = next;
            return Task.FromResult(new MediaFile(Path.Combine(photos, next)));
        }
    }
}
