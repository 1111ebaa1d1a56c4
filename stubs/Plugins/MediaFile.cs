// Stand-in for Plugin.Media.Abstractions' MediaFile, PickMediaOptions and PhotoSize: a picked file and the pick options the app sets.
using System.IO;

namespace Plugin.Media.Abstractions
{
    public class MediaFile
    {
        internal MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>
        /// The file's bytes as stored; no rotation is applied.
        /// </summary>
        public Stream GetStreamWithImageRotatedForExternalStorage() => File.OpenRead(Path);
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }

        public int CompressionQuality { get; set; }

        public int? MaxWidthHeight { get; set; }
    }

    public enum PhotoSize
    {
        MaxWidthHeight
    }
}
