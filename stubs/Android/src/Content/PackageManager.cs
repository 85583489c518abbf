// Stand-in for Android.Content.PM and Android.Content.Res (Mono.Android): package data read from
// the app's AndroidManifest.xml, and the display resources of one fixed phone screen.
using System;
using Android.Util;

namespace Android.Content.PM
{
    public class PackageManager : Java.Lang.Object
    {
        private readonly PackageInfo package;

        internal PackageManager(PackageInfo package) { this.package = package; }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != package.PackageName)
                throw new NameNotFoundException(packageName);
            return package;
        }

        public class NameNotFoundException : Java.Lang.Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
        public int VersionCode { get; internal set; }
        public ApplicationInfo ApplicationInfo { get; internal set; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        public Java.Lang.ICharSequence NonLocalizedLabel { get; internal set; }
    }

    [Flags]
    public enum PackageInfoFlags
    {
        MetaData = 128,
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0,
    }

    [Flags]
    public enum ConfigChanges
    {
        Locale = 4,
        Orientation = 128,
        ScreenSize = 1024,
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    public enum LaunchMode
    {
        SingleTask = 2,
    }
}

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        // System dimensions in dp, looked up by "package:type/name" as GetIdentifier does.
        private static readonly string[] dimens = { "android:dimen/status_bar_height" };
        private static readonly float[] dimenDp = { 24f };
        private const int DimenBase = 0x01050000;

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics { WidthPixels = 1080, HeightPixels = 2340, Density = 2.75f };

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            int i = Array.IndexOf(dimens, defPackage + ":" + defType + "/" + name);
            return i < 0 ? 0 : DimenBase + i;
        }

        public int GetDimensionPixelSize(int id)
        {
            int i = id - DimenBase;
            if (i < 0 || i >= dimens.Length)
                throw new NotFoundException("Resource ID #0x" + id.ToString("x"));
            return (int)(dimenDp[i] * DisplayMetrics.Density + 0.5f);
        }

        public class NotFoundException : Java.Lang.Exception
        {
            public NotFoundException(string message) : base(message) { }
        }
    }
}

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }
        public int HeightPixels { get; set; }
        public float Density { get; set; }
    }
}
