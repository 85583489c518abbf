// Stand-in for Android.Views, Android.Widget and Android.Runtime (Mono.Android): the window, views,
// toasts, and the resource id update of Resource classes.
using System;
using Android.Content;

namespace Android.Views
{
    [Flags]
    public enum WindowManagerFlags
    {
        Fullscreen = 0x400,
        KeepScreenOn = 0x80,
    }

    /// <summary>Nothing is drawn, so the window flags change nothing here.</summary>
    public class Window : Java.Lang.Object
    {
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) { }
        public void AddFlags(WindowManagerFlags flags) { }
    }

    public class View : Java.Lang.Object
    {
        /// <summary>Nothing is drawn, so the background is not kept.</summary>
        public void SetBackgroundResource(int resid) { }
    }

    public class ViewGroup : View
    {
    }
}

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        private readonly string text;

        private Toast(string text) { this.text = text; }

        public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

        /// <summary>Shown as one line on the screen and in the log.</summary>
        public void Show()
        {
            Android.Util.Log.Info("Toast", text);
            Console.WriteLine("(toast) " + text);
        }
    }
}

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        // Resource ids are fixed at compile time here, so there is nothing to update.
        public static void UpdateIdValues() { }
    }
}
