// Stand-in for Xamarin.Essentials.DeviceInfo, DevicePlatform and DeviceIdiom: the device is an Android phone.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Every member gives a fixed value here; Xamarin.Essentials reads these from the running
    /// device.
    /// </summary>
    public static class DeviceInfo
    {
        public static string Manufacturer => "Google";

        public static string Model => "Pixel 5";

        public static string VersionString => "11";

        public static DevicePlatform Platform => DevicePlatform.Android;

        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
    }

    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name)
        {
            this.name = name;
        }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");

        public bool Equals(DevicePlatform other) => name == other.name;

        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);

        public override int GetHashCode() => name == null ? 0 : name.GetHashCode();

        public override string ToString() => name ?? string.Empty;

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);

        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public readonly struct DeviceIdiom
    {
        readonly string name;

        DeviceIdiom(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// Internal here; Xamarin.Essentials makes Phone public.
        /// </summary>
        internal static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");

        public override string ToString() => name ?? string.Empty;
    }
}
