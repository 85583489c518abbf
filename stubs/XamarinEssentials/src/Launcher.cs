// Stand-in for Xamarin.Essentials' Launcher and Share on Android (Xamarin.Essentials): both start an
// activity of another app, which the Android stand-in records.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(Uri uri)
        {
            Platform.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.OriginalString)));
            return Task.CompletedTask;
        }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareMultipleFilesRequest request)
        {
            foreach (var file in request.Files)
                Platform.StartActivity(new Intent(Intent.ActionSend).SetDataAndType(Android.Net.Uri.Parse(new Uri(file.FullPath).AbsoluteUri), file.ContentType));
            return Task.CompletedTask;
        }
    }

    public class ShareMultipleFilesRequest
    {
        public List<ShareFile> Files { get; set; } = new List<ShareFile>();

        public Rectangle PresentationSourceBounds { get; set; } = Rectangle.Empty;
    }

    public class ShareFile
    {
        public ShareFile(string fullPath)
        {
            FullPath = fullPath;
            ContentType = fullPath.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? "image/png" : "application/octet-stream";
        }

        public string FullPath { get; }

        public string ContentType { get; }
    }
}
