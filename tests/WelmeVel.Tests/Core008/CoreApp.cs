using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Bluetooth;
using GalaSoft.MvvmLight.Ioc;
using Prosthesis;
using Vienna.Core.Services;
using WelmeVel.Core.Services.Interfaces;
using WelmeVel.Tests.Droid;
using Xamarin.Forms;

namespace WelmeVel.Tests.Core008
{
    /// <summary>
    /// The running app (MainActivity, which has App set up its container) with a simulated
    /// prosthesis of these tests in Bluetooth range.
    /// </summary>
    internal static class CoreApp
    {
        public const string Pin = "4711";
        private const string Address = "00:80:25:00:08:01";
        private static bool inRange;

        public static SimulatedProsthesis Prosthesis { get; } = new SimulatedProsthesis("MyoPlus_CORE08", Pin);

        public static T Get<T>() => SimpleIoc.Default.GetInstance<T>();

        public static Task<T> OnUi<T>(Func<T> func) => Xamarin.Forms.Device.InvokeOnMainThreadAsync(func);

        /// <summary>The open dialogs, top last.</summary>
        public static Task<List<View>> OpenDialogsAsync() => OnUi(() => Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack
            .OfType<ContentPage>().Select(p => p.Content).ToList());

        public static async Task StartAsync()
        {
            await RunningApp.StartAsync();
            if (!inRange)
            {
                BluetoothRadio.Add(Address, Prosthesis.Name, BluetoothDeviceType.Classic,
                    (input, output) => Prosthesis.ServeAsync(input, output).GetAwaiter().GetResult());
                inRange = true;
            }
        }

        /// <summary>
        /// Pairs with the simulated prosthesis as the pairing pages do: scan, then connect with the PIN.
        /// </summary>
        public static async Task<IMyonicDeviceService> ConnectProsthesisAsync()
        {
            var deviceService = Get<IMyonicDeviceService>();
            if (deviceService.SelectedDevice?.BluetoothAddress == Address && deviceService.AppIsOnlineAndDriverIsInitialized)
            {
                return deviceService;
            }

            await OnUi(() => { deviceService.StartDeviceScan(); return true; });
            Vienna.Core.Model.ObDevice found = null;
            for (var i = 0; i < 200 && found == null; i++)
            {
                await Task.Delay(50);
                found = await OnUi(() => deviceService.ScannedDevices.FirstOrDefault(d => d.BluetoothAddress == Address));
            }

            Xunit.Assert.NotNull(found);
            var result = await (await OnUi(() => deviceService.ConnectToDeviceAsync(found, Pin))).WaitAsync(TimeSpan.FromSeconds(30));
            Xunit.Assert.Equal(DeviceService.ConnectToDeviceResult.Success, result);
            return deviceService;
        }
    }
}
