// Stand-in for Xamarin.Essentials' DeviceInfo, DevicePlatform and DeviceIdiom (Xamarin.Essentials):
// the app runs as on an Android phone.
namespace Xamarin.Essentials
{
    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Android;

        public static DeviceIdiom Idiom => DeviceIdiom.Phone;
    }

    public readonly struct DevicePlatform
    {
        private readonly string name;

        private DevicePlatform(string name) { this.name = name; }

        public static DevicePlatform Android { get; } = new DevicePlatform("Android");
        public static DevicePlatform iOS { get; } = new DevicePlatform("iOS");

        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.name == right.name;
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => left.name != right.name;
        public override bool Equals(object obj) => obj is DevicePlatform p && p.name == name;
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? string.Empty;
    }

    public readonly struct DeviceIdiom
    {
        private readonly string name;

        private DeviceIdiom(string name) { this.name = name; }

        public static DeviceIdiom Phone { get; } = new DeviceIdiom("Phone");
        public static DeviceIdiom Tablet { get; } = new DeviceIdiom("Tablet");

        public static bool operator ==(DeviceIdiom left, DeviceIdiom right) => left.name == right.name;
        public static bool operator !=(DeviceIdiom left, DeviceIdiom right) => left.name != right.name;
        public override bool Equals(object obj) => obj is DeviceIdiom i && i.name == name;
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public override string ToString() => name ?? string.Empty;
    }
}
