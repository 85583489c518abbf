// Stand-in for Xamarin.Essentials' FileSystem and SecureStorage on Android (Xamarin.Essentials): the
// app's folders, and secure values kept in a file of the app's private data folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory => Platform.AppContext.FilesDir.AbsolutePath;

        public static string CacheDirectory => Platform.AppContext.CacheDir.AbsolutePath;
    }

    public static class SecureStorage
    {
        private static readonly object sync = new object();

        // Android keeps them in private shared preferences; one "key value" line each, values in Base64.
        private static string StoreFile => Path.Combine(FileSystem.AppDataDirectory, "..", "shared_prefs", "xamarinessentials.securestorage");

        public static Task<string> GetAsync(string key)
        {
            lock (sync)
                return Task.FromResult(Read().TryGetValue(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            lock (sync)
            {
                var values = Read();
                values[key] = value ?? throw new ArgumentNullException(nameof(value));
                Directory.CreateDirectory(Path.GetDirectoryName(StoreFile));
                File.WriteAllLines(StoreFile, values.Select(v => v.Key + " " + Convert.ToBase64String(Encoding.UTF8.GetBytes(v.Value))));
            }
            return Task.CompletedTask;
        }

        private static Dictionary<string, string> Read()
        {
            var values = new Dictionary<string, string>();
            if (File.Exists(StoreFile))
                foreach (var line in File.ReadAllLines(StoreFile))
                {
                    int space = line.LastIndexOf(' ');
                    values[line.Substring(0, space)] = Encoding.UTF8.GetString(Convert.FromBase64String(line.Substring(space + 1)));
                }
            return values;
        }
    }
}
