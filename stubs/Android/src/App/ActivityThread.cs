// Stand-in for the part of Android that starts an app (ActivityThread, Application, Instrumentation):
// the host names the app's manifest and data folder, then drives the activity through Instrumentation.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.App
{
    public static class ActivityThread
    {
        private static readonly XNamespace android = "http://schemas.android.com/apk/res/android";

        internal static PackageData Package { get; private set; }
        /// <summary>The app's private data folder (/data/data/package on a phone).</summary>
        public static string DataDir { get; private set; }
        /// <summary>Activities the app asked the system to start (browser, viewers, settings).</summary>
        public static List<Intent> StartedActivities { get; } = new List<Intent>();
        internal static HashSet<string> GrantedPermissions { get; } = new HashSet<string>();
        // What the user granted lasts as long as the installation (its data folder).
        private static string GrantedPermissionsFile => Path.Combine(DataDir, "granted_permissions");

        /// <summary>
        /// Installs the app described by the manifest with its data in dataDir, and creates its
        /// Application. Call on the thread that runs Looper.PrepareMainLooper.
        /// </summary>
        public static Application Start(string manifestFile, string dataDir)
        {
            Directory.CreateDirectory(dataDir);
            DataDir = Path.GetFullPath(dataDir);
            lock (GrantedPermissions)
            {
                GrantedPermissions.Clear();
                if (File.Exists(GrantedPermissionsFile))
                    GrantedPermissions.UnionWith(File.ReadAllLines(GrantedPermissionsFile));
            }
            var manifest = XDocument.Load(manifestFile).Root;
            var app = manifest.Element("application");
            var info = new PackageInfo
            {
                PackageName = (string)manifest.Attribute("package"),
                VersionName = (string)manifest.Attribute(android + "versionName"),
                VersionCode = (int?)manifest.Attribute(android + "versionCode") ?? 0,
                ApplicationInfo = new ApplicationInfo { NonLocalizedLabel = new Java.Lang.String((string)app?.Attribute(android + "label")) },
            };
            Package = new PackageData
            {
                PackageName = info.PackageName,
                PackageManager = new PackageManager(info),
                Resources = new Resources(),
                Permissions = manifest.Elements("uses-permission").Select(p => (string)p.Attribute(android + "name")).ToList(),
                ProviderAuthorities = app?.Elements("provider").Select(p => (string)p.Attribute(android + "authorities")).ToList() ?? new List<string>(),
            };
            Application.Current = new Application();
            return Application.Current;
        }

        /// <summary>
        /// The system side of startActivityForResult: the request to enable Bluetooth turns the
        /// adapter on (the user agrees); anything else is recorded and cancelled.
        /// </summary>
        internal static void StartActivityForResult(Activity activity, Intent intent, int requestCode)
        {
            var result = Result.Canceled;
            if (intent.Action == Android.Bluetooth.BluetoothAdapter.ActionRequestEnable)
                result = Android.Bluetooth.BluetoothAdapter.DefaultAdapter.Enable() ? Result.Ok : Result.Canceled;
            else
                StartedActivities.Add(intent);
            Post(() => activity.OnActivityResult(requestCode, result, null));
        }

        /// <summary>
        /// The permission dialog: the user allows what the manifest declares; undeclared
        /// permissions are denied, as Android denies them.
        /// </summary>
        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            var results = permissions.Select(p => Package.Permissions.Contains(p) ? Permission.Granted : Permission.Denied).ToArray();
            lock (GrantedPermissions)
            {
                for (int i = 0; i < permissions.Length; i++)
                    if (results[i] == Permission.Granted)
                        GrantedPermissions.Add(permissions[i]);
                File.WriteAllLines(GrantedPermissionsFile, GrantedPermissions);
            }
            Post(() => activity.OnRequestPermissionsResult(requestCode, permissions, results));
        }

        internal static void Post(Action action)
        {
            if (Looper.MainLooper != null)
                new Handler(Looper.MainLooper).Post(action);
            else
                action();
        }

        internal sealed class PackageData
        {
            public string PackageName;
            public PackageManager PackageManager;
            public Resources Resources;
            public List<string> Permissions;
            public List<string> ProviderAuthorities;
        }
    }

    public class Application : ContextWrapper
    {
        internal static Application Current;

        public static Context Context => Current;

        /// <summary>Posts to the main looper (the UI thread).</summary>
        public static SynchronizationContext SynchronizationContext => Looper.MainLooper?.SynchronizationContext;
    }

    /// <summary>Calls the lifecycle methods of an activity, as the system does.</summary>
    public class Instrumentation : Java.Lang.Object
    {
        public void CallActivityOnCreate(Activity activity, Bundle icicle) => activity.OnCreate(icicle);
        public void CallActivityOnStart(Activity activity) => activity.OnStart();
        public void CallActivityOnRestart(Activity activity) => activity.OnRestart();
        public void CallActivityOnResume(Activity activity) => activity.OnResume();
        public void CallActivityOnPause(Activity activity) => activity.OnPause();
        public void CallActivityOnStop(Activity activity) => activity.OnStop();
        public void CallActivityOnDestroy(Activity activity) => activity.OnDestroy();
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public string Name { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
        public LaunchMode LaunchMode { get; set; }
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
            public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
        }
    }
}
