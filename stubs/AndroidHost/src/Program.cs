// Stand-in for Android starting the app: it starts the backend stand-in and puts the simulated
// prosthesis in Bluetooth range, installs the app (manifest, data folder), creates MainActivity on
// the main looper and calls OnCreate, OnStart and OnResume as Android does, then hands stdin and
// stdout to the text screen.
using System;
using System.IO;
using Android.App;
using Android.Bluetooth;
using Android.OS;
using ApiServer;
using Prosthesis;
using WelmeVel.Droid;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    public static class Program
    {
        public const string ProsthesisAddress = "00:80:25:4A:10:42";

        /// <summary>
        /// Settings (environment): WELMEVEL_DATA_DIR the app's data folder (default: a fresh one),
        /// WELMEVEL_PROSTHESIS_NAME and WELMEVEL_PROSTHESIS_PIN the simulated prosthesis,
        /// WELMEVEL_PROSTHESIS_TRAINED=1 for one its clinician has calibrated (basic set, classifier),
        /// WELMEVEL_BLUETOOTH=off the phone's Bluetooth switched off.
        /// </summary>
        public static int Main(string[] args)
        {
            var dataDir = Environment.GetEnvironmentVariable("WELMEVEL_DATA_DIR");
            if (string.IsNullOrEmpty(dataDir))
                dataDir = Path.Combine(Path.GetTempPath(), "welmevel-" + Guid.NewGuid().ToString("N"));
            var name = Environment.GetEnvironmentVariable("WELMEVEL_PROSTHESIS_NAME") ?? "MyoPlus 1042";
            var pin = Environment.GetEnvironmentVariable("WELMEVEL_PROSTHESIS_PIN") ?? "1234";

            using var server = BackendServer.Start();
            var prosthesis = new SimulatedProsthesis(name, pin);
            if (Environment.GetEnvironmentVariable("WELMEVEL_PROSTHESIS_TRAINED") == "1")
                prosthesis.State.TrainBasicSet();
            if (Environment.GetEnvironmentVariable("WELMEVEL_BLUETOOTH") == "off")
                BluetoothAdapter.DefaultAdapter.Disable();
            Looper.PrepareMainLooper();
            var activity = Start(dataDir, server, prosthesis, ProsthesisAddress);
            // The screen posts each command to the main looper; when input ends the activity is
            // finished, and its OnDestroy ends the process.
            new System.Threading.Thread(() =>
            {
                TextScreen.Run(Console.In, Console.Out);
                Console.Out.Flush();
                new Handler(Looper.MainLooper).Post(activity.Finish);
            }) { IsBackground = true, Name = "stdin" }.Start();
            Looper.Loop();
            return 0;
        }

        /// <summary>
        /// Android's part of a start: the API setting points at the server, the prosthesis comes in
        /// range at the address, the app is installed with its data in dataDir, and MainActivity is
        /// created, started and resumed on the main looper (which must be prepared).
        /// </summary>
        public static MainActivity Start(string dataDir, BackendServer server, SimulatedProsthesis prosthesis, string address)
        {
            Environment.SetEnvironmentVariable("WELMEVEL_API_URL", server.BaseUrl);
            BluetoothRadio.Add(address, prosthesis.Name, BluetoothDeviceType.Classic, (input, output) => prosthesis.ServeAsync(input, output).GetAwaiter().GetResult());

            ActivityThread.Start(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"), dataDir);
            var activity = new MainActivity();
            var instrumentation = new Instrumentation();
            new Handler(Looper.MainLooper).Post(() =>
            {
                instrumentation.CallActivityOnCreate(activity, null);
                instrumentation.CallActivityOnStart(activity);
                instrumentation.CallActivityOnResume(activity);
            });
            return activity;
        }
    }
}
