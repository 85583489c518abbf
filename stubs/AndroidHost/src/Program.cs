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
using BrivaNex.Enumerations;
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
        /// the simulated prosthesis (see CreateProsthesis), WELMEVEL_BLUETOOTH=off the phone's
        /// Bluetooth switched off.
        /// </summary>
        public static int Main(string[] args)
        {
            var dataDir = Environment.GetEnvironmentVariable("WELMEVEL_DATA_DIR");
            if (string.IsNullOrEmpty(dataDir))
                dataDir = Path.Combine(Path.GetTempPath(), "welmevel-" + Guid.NewGuid().ToString("N"));

            using var server = BackendServer.Start();
            var prosthesis = CreateProsthesis(dataDir, Environment.GetEnvironmentVariable);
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
        /// The simulated prosthesis as the settings describe it: WELMEVEL_PROSTHESIS_NAME and
        /// WELMEVEL_PROSTHESIS_PIN, its state kept in WELMEVEL_PROSTHESIS_STATE (default: prosthesis.json
        /// in the data folder), WELMEVEL_PROSTHESIS_TRAINED=1 for a new one its clinician has
        /// calibrated (basic set, classifier), WELMEVEL_PROSTHESIS_HAND the hand attached (digital,
        /// bebionic or none) and WELMEVEL_PROSTHESIS_MOVEMENT the class the wearer forms (unset: relaxed).
        /// </summary>
        public static SimulatedProsthesis CreateProsthesis(string dataDir, Func<string, string> setting)
        {
            var prosthesis = new SimulatedProsthesis(setting("WELMEVEL_PROSTHESIS_NAME") ?? "OB_MyoPlus_SN1042", setting("WELMEVEL_PROSTHESIS_PIN") ?? "1234",
                setting("WELMEVEL_PROSTHESIS_STATE") ?? Path.Combine(dataDir, "prosthesis.json"));
            if (prosthesis.IsNew && setting("WELMEVEL_PROSTHESIS_TRAINED") == "1")
                prosthesis.State.TrainBasicSet();
            if (setting("WELMEVEL_PROSTHESIS_HAND") == "none")
                prosthesis.State.IsDigitalHandAttached = false;
            if (setting("WELMEVEL_PROSTHESIS_HAND") == "bebionic")
                prosthesis.State.HandVersion = "358,1.0";
            var movement = setting("WELMEVEL_PROSTHESIS_MOVEMENT");
            if (!string.IsNullOrEmpty(movement))
                prosthesis.State.Contraction = (byte)(ClassId)Enum.Parse(typeof(ClassId), movement, true);
            return prosthesis;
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
