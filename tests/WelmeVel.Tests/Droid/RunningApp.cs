using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using ApiServer;
using WelmeVel.Droid;
using Xamarin.Forms;

namespace WelmeVel.Tests.Droid
{
    /// <summary>
    /// The app started as Android starts it: the main looper, then MainActivity created, started
    /// and resumed on it, with the backend stand-in as WELMEVEL_API_URL. As on Android there is one
    /// MainActivity per process (its OnDestroy ends the process), so the tests share this one.
    /// </summary>
    internal static class RunningApp
    {
        private static readonly SemaphoreSlim Starting = new SemaphoreSlim(1, 1);

        private static App app;

        public static BackendServer Server { get; private set; }

        public static async Task StartAsync()
        {
            await Starting.WaitAsync();
            try
            {
                if (Server == null)
                {
                    Server = BackendServer.Start();
                }

                // Other tests point the setting at their own backends meanwhile.
                Environment.SetEnvironmentVariable("WELMEVEL_API_URL", Server.BaseUrl);
                if (app != null)
                {
                    // Other tests load their own Forms application meanwhile.
                    Xamarin.Forms.Application.Current = app;
                    return;
                }

                AndroidApp.Install();
                if (Looper.MainLooper == null)
                {
                    using (var prepared = new ManualResetEventSlim())
                    {
                        new Thread(() => { Looper.PrepareMainLooper(); prepared.Set(); Looper.Loop(); }) { IsBackground = true }.Start();
                        prepared.Wait();
                    }
                }

                var started = new TaskCompletionSource<bool>();
                new Handler(Looper.MainLooper).Post(() =>
                {
                    var activity = new MainActivity();
                    var instrumentation = new Instrumentation();
                    instrumentation.CallActivityOnCreate(activity, null);
                    instrumentation.CallActivityOnStart(activity);
                    instrumentation.CallActivityOnResume(activity);
                    started.SetResult(true);
                });
                await started.Task;
                // The menu is set up once the services are up.
                for (var i = 0; i < 200 && !(Xamarin.Forms.Application.Current?.MainPage is FlyoutPage); i++)
                {
                    await Task.Delay(50);
                }

                app = (App)Xamarin.Forms.Application.Current;
            }
            finally
            {
                Starting.Release();
            }
        }
    }
}
