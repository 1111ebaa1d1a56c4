// Stand-in for Plugin.Media.Abstractions' MediaFile, PickMediaOptions and PhotoSize: a picked file (disposable, as the real one) and the pick options the app sets.
using System;
using System.IO;

namespace Plugin.Media.Abstractions
{
    public class MediaFile : IDisposable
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

        /// <summary>
        /// Nothing is held open: each stream is opened anew from the file.
        /// </summary>
        public void Dispose()
        {
        }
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
