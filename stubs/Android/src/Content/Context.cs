// Stand-in for Android.Content (Mono.Android): Context and its wrappers, intents, broadcast
// receivers and shared preferences. One application per process, described by its manifest.
using System;
using System.Collections.Generic;
using System.IO;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string LocationService = "location";

        public virtual Java.Lang.Object GetSystemService(string name) => name == LocationService ? Android.Locations.LocationManager.Instance : null;

        public virtual string PackageName => ActivityThread.Package.PackageName;
        public virtual PackageManager PackageManager => ActivityThread.Package.PackageManager;
        public virtual Resources Resources => ActivityThread.Package.Resources;
        public virtual Context ApplicationContext => Application.Context;

        public virtual Java.IO.File FilesDir
        {
            get
            {
                var dir = new Java.IO.File(Path.Combine(ActivityThread.DataDir, "files"));
                dir.Mkdirs();
                return dir;
            }
        }

        public virtual Java.IO.File CacheDir
        {
            get
            {
                var dir = new Java.IO.File(Path.Combine(ActivityThread.DataDir, "cache"));
                dir.Mkdirs();
                return dir;
            }
        }

        public virtual Stream OpenFileOutput(string name, FileCreationMode mode)
        {
            return new FileStream(Path.Combine(FilesDir.Path, name), FileMode.Create);
        }

        /// <summary>
        /// Nothing but the app itself runs here, so a started activity (browser, PDF viewer) is
        /// recorded in the log and shown as one line.
        /// </summary>
        public virtual void StartActivity(Intent intent)
        {
            ActivityThread.StartedActivities.Add(intent);
            Android.Util.Log.Info("ActivityManager", "START " + intent);
            Console.WriteLine("(start activity) " + intent);
        }

        public virtual Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (receivers) receivers[receiver] = filter;
            return null;
        }

        public virtual void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (receivers)
            {
                if (!receivers.Remove(receiver))
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
            }
        }

        /// <summary>Delivers to every matching receiver on the main thread.</summary>
        public virtual void SendBroadcast(Intent intent)
        {
            List<BroadcastReceiver> targets = new List<BroadcastReceiver>();
            lock (receivers)
                foreach (var r in receivers)
                    if (r.Value.HasAction(intent.Action))
                        targets.Add(r.Key);
            var context = Application.Context;
            foreach (var receiver in targets)
            {
                if (Looper.MainLooper != null)
                    new Handler(Looper.MainLooper).Post(() => receiver.OnReceive(context, intent));
                else
                    receiver.OnReceive(context, intent);
            }
        }

        private static readonly Dictionary<BroadcastReceiver, IntentFilter> receivers = new Dictionary<BroadcastReceiver, IntentFilter>();

        public virtual Permission CheckSelfPermission(string permission)
        {
            lock (ActivityThread.GrantedPermissions)
                return ActivityThread.GrantedPermissions.Contains(permission) ? Permission.Granted : Permission.Denied;
        }
    }

    public class ContextWrapper : Context
    {
    }

    public enum FileCreationMode
    {
        Private = 0,
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x1,
        ClearWhenTaskReset = 0x80000,
        NewTask = 0x10000000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionView = "android.intent.action.VIEW";

        private readonly Dictionary<string, object> extras = new Dictionary<string, object>();

        public Intent() { }
        public Intent(string action) { Action = action; }
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }

        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        // Only one task runs here, so the task flags change nothing.
        public Intent SetFlags(ActivityFlags flags) => this;

        public Intent PutExtra(string name, int value) { extras[name] = value; return this; }
        public Intent PutExtra(string name, Java.Lang.Object value) { extras[name] = value; return this; }

        public int GetIntExtra(string name, int defaultValue) => extras.TryGetValue(name, out var v) && v is int i ? i : defaultValue;
        public Java.Lang.Object GetParcelableExtra(string name) => extras.TryGetValue(name, out var v) ? v as Java.Lang.Object : null;

        public override string ToString() => Action + (Data != null ? " " + Data : "") + (Type != null ? " (" + Type + ")" : "");
    }

    public class IntentFilter : Java.Lang.Object
    {
        private readonly List<string> actions = new List<string>();

        public IntentFilter() { }
        public IntentFilter(string action) { actions.Add(action); }

        public void AddAction(string action) => actions.Add(action);
        public bool HasAction(string action) => actions.Contains(action);
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    public interface ISharedPreferences
    {
    }
}

namespace Android.Preferences
{
    using Android.Content;

    public static class PreferenceManager
    {
        private sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences { }
        private static readonly ISharedPreferences defaults = new SharedPreferences();

        public static ISharedPreferences GetDefaultSharedPreferences(Context context) => defaults;
    }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        private readonly string value;
        private Uri(string value) { this.value = value; }

        public static Uri Parse(string uriString) => new Uri(uriString);
        public string Scheme => value.Contains(":") ? value.Substring(0, value.IndexOf(':')) : null;
        public override string ToString() => value;
    }
}
