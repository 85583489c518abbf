// Stand-in for Xamarin.Forms' Android platform services (Xamarin.Forms.Platform.Android): the main
// looper is the UI thread; nothing is drawn, so native sizes come from the text alone.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal class AndroidPlatformServices : IPlatformServices
    {
        private static readonly HttpClient http = new HttpClient();

        public bool IsInvokeRequired => Looper.MyLooper() != Looper.MainLooper;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => new Handler(Looper.MainLooper).Post(action);

        public Ticker CreateTicker() => new AndroidTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
        }

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Caption: return 12;
                case NamedSize.Header: return 96;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                case NamedSize.Default:
                    return typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType) || typeof(SearchBar).IsAssignableFrom(targetElementType) ? 18 : 14;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await http.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStreamAsync().ConfigureAwait(false) : null;
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new IsolatedStorageFile(global::Android.App.Application.Context.FilesDir.AbsolutePath);

        public void OpenUriAction(Uri uri)
        {
            var intent = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.OriginalString));
            intent.SetFlags(ActivityFlags.ClearWhenTaskReset | ActivityFlags.NewTask);
            (Forms.Context ?? global::Android.App.Application.Context).StartActivity(intent);
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            var handler = new Handler(Looper.MainLooper);
            handler.PostDelayed(() =>
            {
                if (callback())
                    StartTimer(interval, callback);
            }, (long)interval.TotalMilliseconds);
        }

        public void QuitApplication()
        {
            global::Android.Util.Log.Warn(nameof(AndroidPlatformServices), "Platform doesn't implement QuitApp");
        }

        /// <summary>Text views ask for their text's width in one line and one line's height.</summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = (view as Label)?.Text ?? (view as Button)?.Text ?? (view as Entry)?.Text ?? (view as Editor)?.Text;
            double fontSize = (view as IFontElement)?.FontSize ?? 14;
            var size = new Size(Math.Min(widthConstraint, (text?.Length ?? 0) * fontSize * 0.55), text == null ? 0 : fontSize * 1.4);
            return new SizeRequest(size, size);
        }
    }

    /// <summary>Animations are off, as with Android's animator duration scale at 0: they jump to their end.</summary>
    internal class AndroidTicker : Ticker
    {
        private bool enabled;

        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
            enabled = true;
            new Handler(Looper.MainLooper).PostDelayed(Tick, 16);
        }

        protected override void DisableTimer() => enabled = false;

        private void Tick()
        {
            if (!enabled)
                return;
            SendSignals(16);
            new Handler(Looper.MainLooper).PostDelayed(Tick, 16);
        }
    }

    internal class AndroidDeviceInfo : DeviceInfo
    {
        public AndroidDeviceInfo(Context context)
        {
            var metrics = (context ?? global::Android.App.Application.Context)?.Resources.DisplayMetrics;
            ScalingFactor = metrics?.Density ?? 2.75;
            PixelScreenSize = new Size(metrics?.WidthPixels ?? 1080, metrics?.HeightPixels ?? 2340);
            ScaledScreenSize = new Size(PixelScreenSize.Width / ScalingFactor, PixelScreenSize.Height / ScalingFactor);
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize { get; }

        public override Size ScaledScreenSize { get; }

        public override double ScalingFactor { get; }
    }

    internal class ResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var styles = new ResourceDictionary();
            foreach (var (key, size) in new[] { (Device.Styles.TitleStyleKey, 24.0), (Device.Styles.SubtitleStyleKey, 16.0), (Device.Styles.BodyStyleKey, 16.0), (Device.Styles.CaptionStyleKey, 12.0), (Device.Styles.ListItemTextStyleKey, 16.0), (Device.Styles.ListItemDetailTextStyleKey, 14.0) })
                styles[key] = new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            return styles;
        }
    }

    internal class IsolatedStorageFile : IIsolatedStorageFile
    {
        private readonly string root;

        public IsolatedStorageFile(string root) { this.root = root; }

        private string Full(string path) => Path.Combine(root, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTime(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => Task.FromResult<Stream>(File.Open(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) => Task.FromResult<Stream>(File.Open(Full(path), mode, access, share));
    }
}
