// Stand-in for Android.Views, Android.Widget and Android.Runtime (Mono.Android): window flags,
// views that keep their background, toasts, and the resource id update of Resource classes.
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

    public class Window : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; private set; }

        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Flags = (Flags & ~mask) | (flags & mask);
        public void AddFlags(WindowManagerFlags flags) => SetFlags(flags, flags);
        public void ClearFlags(WindowManagerFlags flags) => SetFlags(0, flags);
    }

    public class View : Java.Lang.Object
    {
        public View(Context context) { Context = context; }

        public Context Context { get; }
        /// <summary>Nothing is drawn, so the background is not kept.</summary>
        public void SetBackgroundResource(int resid) { }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }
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
