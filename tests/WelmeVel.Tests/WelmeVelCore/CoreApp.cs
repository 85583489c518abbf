using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using Vienna.Core.Services;
using WelmeVel.Core.Services.Interfaces;
using WelmeVel.Tests.Jobs;
using Xamarin.Forms;

namespace WelmeVel.Tests.WelmeVelCore
{
    /// <summary>
    /// The app started as the host starts it (JobApp), with the simulated prosthesis in Bluetooth
    /// range and the backend stand-in as WELMEVEL_API_URL; its container serves the tests.
    /// </summary>
    internal sealed class CoreApp : IDisposable
    {
        public const string Pin = "4711";
        private readonly JobApp app;

        private CoreApp(JobApp app) => this.app = app;

        public string Address => app.Address;

        public static T Get<T>() => SimpleIoc.Default.GetInstance<T>();

        public static async Task<CoreApp> StartAsync() => new CoreApp(await JobApp.StartAsync(null, "WELMEVEL_PROSTHESIS_PIN=" + Pin));

        /// <summary>
        /// Pairs with the simulated prosthesis the way the pairing pages do: scan, then connect
        /// with the PIN. The scan list is read on the UI thread, where the scan adds to it.
        /// </summary>
        public async Task<IMyonicDeviceService> ConnectProsthesisAsync()
        {
            var deviceService = Get<IMyonicDeviceService>();
            await Device.InvokeOnMainThreadAsync(deviceService.StartDeviceScan);
            Vienna.Core.Model.ObDevice device = null;
            for (var i = 0; i < 200 && device == null; i++)
            {
                await Task.Delay(50);
                device = await Device.InvokeOnMainThreadAsync(() => deviceService.ScannedDevices.FirstOrDefault(d => d.BluetoothAddress == Address));
            }

            Xunit.Assert.NotNull(device);
            await Device.InvokeOnMainThreadAsync(deviceService.StopDeviceScan);
            Xunit.Assert.Equal(DeviceService.ConnectToDeviceResult.Success, await deviceService.ConnectToDeviceAsync(device, Pin, false));
            return deviceService;
        }

        public void Dispose()
        {
            Get<IMyonicDeviceService>().SetSelectedDevice(null).Wait(5000);
            app.Dispose();
        }

        /// <summary>The open dialogs, top last.</summary>
        public static IReadOnlyList<View> OpenDialogs => Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack
            .Select(p => ((ContentPage)p).Content).ToList();
    }
}
