using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Bluetooth;
using Android.OS;
using ApiServer;
using GalaSoft.MvvmLight.Ioc;
using Prosthesis;
using WelmeVel.Core.Services.Interfaces;
using WelmeVel.Tests.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace WelmeVel.Tests.Jobs
{
    /// <summary>
    /// The app started in-process as stubs/AndroidHost starts it (AndroidHost.Program.Start), on a
    /// fresh data folder, with its own backend stand-in and the simulated prosthesis the host's
    /// settings describe (AndroidHost.Program.CreateProsthesis; at the host's address: the phone's
    /// Bluetooth, which remembers bonded devices, knows one prosthesis, and keeps the name it first
    /// saw there). Scripts run through the text screen.
    /// One process holds the statics of the Android and Forms stand-ins and the app's container
    /// (SimpleIoc.Default): each start replaces them (App resets the container), the main looper
    /// thread is shared, and an earlier app is left idle with its prosthesis out of range and its
    /// backend stopped. So apps run one at a time (tests are not run in parallel). The app's own
    /// statics, which a phone loses with the process, are cleared before each start.
    /// </summary>
    internal sealed class JobApp : IDisposable
    {
        private readonly Dictionary<string, string> settings;

        private JobApp(string dataDir, IEnumerable<string> settings)
        {
            DataDir = dataDir;
            this.settings = settings.Select(x => x.Split('=', 2)).ToDictionary(x => x[0], x => x[1]);
        }

        public string DataDir { get; }

        public string Address => AndroidHost.Program.ProsthesisAddress;

        /// <summary>The simulated prosthesis of the current start.</summary>
        public SimulatedProsthesis Prosthesis { get; private set; }

        public BackendServer Server { get; private set; }

        public Xamarin.Forms.Application App { get; private set; }

        /// <summary>From the app's container.</summary>
        public T Get<T>() => SimpleIoc.Default.GetInstance<T>();

        /// <summary>
        /// Starts the app as the host does, with the host's settings given as "NAME=value". seed, if
        /// given, fills the data folder first: it runs once the app is up, then the app is started
        /// again on that folder (as after a restart).
        /// </summary>
        public static async Task<JobApp> StartAsync(Func<JobApp, Task> seed = null, params string[] settings)
        {
            var app = new JobApp(Path.Combine(Path.GetTempPath(), "welmevel-job-" + Guid.NewGuid().ToString("N")), settings);
            app.Server = BackendServer.Start();
            // a phone that has met no other Bluetooth device (earlier tests leave theirs bonded)
            var known = (System.Collections.Generic.List<BluetoothDevice>)typeof(BluetoothRadio).GetField("known", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            foreach (var other in known.Where(d => d.Address != app.Address).ToList())
            {
                BluetoothRadio.Remove(other.Address);
                known.Remove(other);
            }

            await app.LaunchAsync();
            if (seed != null)
            {
                await seed(app);
                await app.RestartAsync();
            }

            return app;
        }

        /// <summary>StartAsync with a prosthesis its clinician has calibrated (WELMEVEL_PROSTHESIS_TRAINED=1).</summary>
        public static Task<JobApp> StartTrainedAsync(Func<JobApp, Task> seed = null, params string[] settings) =>
            StartAsync(seed, settings.Append("WELMEVEL_PROSTHESIS_TRAINED=1").ToArray());

        /// <summary>
        /// The app ends (its prosthesis connection drops) and the host starts again on the same data
        /// folder, backend and settings: a new simulated prosthesis from the state the last one kept.
        /// </summary>
        public async Task RestartAsync()
        {
            await EndAsync();
            await OnUi(() => { });
            await LaunchAsync();
        }

        /// <summary>Runs text-screen commands (lines) and returns what the screen printed.</summary>
        public string Run(params string[] lines)
        {
            var output = new StringWriter();
            TextScreen.Run(new StringReader(string.Join("\n", lines)), output);
            return output.ToString();
        }

        /// <summary>Runs a job's script from tests/jobs.</summary>
        public string RunJob(string fileName) => Run(Script(fileName));

        /// <summary>A job's script from tests/jobs.</summary>
        public static string Script(string fileName) => File.ReadAllText(Path.Combine(AndroidApp.RepoRoot, "tests", "jobs", fileName));

        /// <summary>A job's script cut before each of the comment lines "# mark ...", in their order.</summary>
        public static string[] ScriptParts(string fileName, params string[] marks)
        {
            var script = Script(fileName);
            var cuts = marks.Select(m => script.IndexOf("# " + m, StringComparison.Ordinal)).Prepend(0).Append(script.Length).ToList();
            return cuts.Zip(cuts.Skip(1), (from, to) => script.Substring(from, to - from)).ToArray();
        }

        /// <summary>The last screen printed: from its last "== title ==" line.</summary>
        public static string LastScreen(string printed) => printed.Substring(printed.LastIndexOf("\n==", StringComparison.Ordinal) + 1);

        /// <summary>Runs on the UI thread (the main looper) and waits.</summary>
        public static Task<T> OnUi<T>(Func<T> func)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            new Handler(Looper.MainLooper).Post(() =>
            {
                try { done.SetResult(func()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }

        public static Task OnUi(Action action) => OnUi(() => { action(); return true; });

        public void Dispose()
        {
            EndAsync().Wait(10000);
            Server.Dispose();
        }

        /// <summary>
        /// As the process ends: the app's device service lets the prosthesis go and stops reconnecting
        /// (else it would keep scanning beside the next app), and the connection drops.
        /// </summary>
        private async Task EndAsync()
        {
            var deviceService = SimpleIoc.Default.GetInstance<IMyonicDeviceService>();
            await await OnUi(() => deviceService.SetSelectedDevice(null));
            BluetoothRadio.Remove(Address);
        }

        /// <summary>The main looper runs on a thread of its own here (the host loops on its main thread).</summary>
        public static void EnsureMainLooper()
        {
            lock (typeof(JobApp))
            {
                if (Looper.MainLooper != null)
                    return;
                using (var prepared = new ManualResetEventSlim())
                {
                    new Thread(() => { Looper.PrepareMainLooper(); prepared.Set(); Looper.Loop(); }) { IsBackground = true, Name = "main" }.Start();
                    prepared.Wait();
                }
            }
        }

        /// <summary>Starts MainActivity with the phone's Bluetooth on, and waits until the app shows its menu page.</summary>
        private async Task LaunchAsync()
        {
            EnsureMainLooper();
            foreach (var (type, field) in new[] { (typeof(WelmeVel.App), "viewModelLocator"), (typeof(WelmeVel.Views.BasicStatusPage), "infoBarDetailSectionIsExpanded") })
                type.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            WelmeVel.Core.Common.StringKeys.IsBebionic = false;
            BluetoothAdapter.DefaultAdapter.Enable();
            // as on a phone and in the host (other tests shorten it)
            BluetoothAdapter.DiscoveryDuration = TimeSpan.FromSeconds(12);
            Prosthesis = AndroidHost.Program.CreateProsthesis(DataDir, key => settings.TryGetValue(key, out var value) ? value : null);
            AndroidHost.Program.Start(DataDir, Server, Prosthesis, Address);
            // Posted after the start, so OnCreate has loaded the app.
            App = await OnUi(() => Xamarin.Forms.Application.Current);
            for (var i = 0; i < 400 && !await OnUi(() => App.MainPage is FlyoutPage); i++)
            {
                await Task.Delay(25);
            }

            if (!await OnUi(() => App.MainPage is FlyoutPage))
            {
                throw new TimeoutException("the app did not show its menu page");
            }
        }
    }
}
