using System;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using WelmeVel.Tests.Droid;
using Xamarin.Forms;

namespace WelmeVel.Tests.Controls
{
    /// <summary>
    /// As Android does: the main looper is the UI thread and Forms is initialised on it.
    /// </summary>
    internal static class FormsUi
    {
        public static void Init()
        {
            AndroidApp.Install();
            if (Looper.MainLooper == null)
            {
                using (var prepared = new ManualResetEventSlim())
                {
                    new Thread(() => { Looper.PrepareMainLooper(); prepared.Set(); Looper.Loop(); }) { IsBackground = true }.Start();
                    prepared.Wait();
                }
            }

            using (var initialized = new ManualResetEventSlim())
            {
                new Handler(Looper.MainLooper).Post(() =>
                {
                    Xamarin.Forms.Forms.Init(Android.App.Application.Context, null);
                    initialized.Set();
                });
                initialized.Wait();
            }
        }

        /// <summary>
        /// Runs on the UI thread after everything posted to it before.
        /// </summary>
        public static Task Run(Action action) => Xamarin.Forms.Device.InvokeOnMainThreadAsync(action);

        public static Task<T> Run<T>(Func<T> func) => Xamarin.Forms.Device.InvokeOnMainThreadAsync(func);

        public static Task Run(Func<Task> func) => Xamarin.Forms.Device.InvokeOnMainThreadAsync(func);
    }
}
