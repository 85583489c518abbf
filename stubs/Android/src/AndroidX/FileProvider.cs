// Stand-in for AndroidX.Core.Content.FileProvider (Xamarin.AndroidX.Core): content URIs for files
// in the app's files folder, for a provider authority the manifest declares.
using Android.App;
using Android.Content;

namespace AndroidX.Core.Content
{
    public class FileProvider : Java.Lang.Object
    {
        public static Android.Net.Uri GetUriForFile(Context context, string authority, Java.IO.File file)
        {
            if (!ActivityThread.Package.ProviderAuthorities.Contains(authority))
                throw new Java.Lang.IllegalArgumentException("Couldn't find meta-data for provider with authority " + authority);
            return Android.Net.Uri.Parse("content://" + authority + "/files/" + System.Uri.EscapeDataString(file.Name));
        }
    }
}
