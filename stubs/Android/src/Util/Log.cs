// Stand-in for Android.Util.Log (Mono.Android): logcat is the file logcat.txt in the app's data folder.
using System;
using System.IO;
using Android.App;

namespace Android.Util
{
    public static class Log
    {
        private static readonly object sync = new object();

        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);
        public static int Debug(string tag, string msg) => Write("D", tag, msg);

        private static int Write(string priority, string tag, string msg)
        {
            if (ActivityThread.DataDir == null)
                return 0;
            var line = DateTime.Now.ToString("MM-dd HH:mm:ss.fff") + " " + priority + "/" + tag + ": " + msg + Environment.NewLine;
            lock (sync)
                File.AppendAllText(Path.Combine(ActivityThread.DataDir, "logcat.txt"), line);
            return line.Length;
        }
    }
}
