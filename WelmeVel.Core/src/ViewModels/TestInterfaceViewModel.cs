using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using AsyncAwaitBestPractices.MVVM;
using BrivaNex.Enumerations;
using BrivaNex.TaskHandling;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using WelmeVel.Core.Helper;
using WelmeVel.Core.Services.Interfaces;

namespace WelmeVel.Core.ViewModels
{
    /// <summary>
    /// Service page: switches the master's test interface and the cuff's control mode, and lists
    /// the system information of the connected prosthesis.
    /// </summary>
    public class TestInterfaceViewModel : BaseViewModel
    {
        private readonly IMyonicDeviceService deviceService;
        private ICommand disableTestModeCommand;
        private ICommand enableTestModeCommand;
        private ICommand setThModeCommand;
        private ICommand setTrModeCommand;
        private string state;
        private List<KeyValuePair<string, string>> deviceInfos = new List<KeyValuePair<string, string>>();

        public TestInterfaceViewModel(IMyonicDeviceService deviceService, IOBDialogService dialogService, ITrace trace)
            : base(dialogService, trace)
        {
            this.deviceService = deviceService;
        }

        /// <summary>
        /// The last action and its result.
        /// </summary>
        public string State
        {
            get => state;
            set => Set(ref state, value);
        }

        public List<KeyValuePair<string, string>> DeviceInfos
        {
            get => deviceInfos;
            set => Set(ref deviceInfos, value);
        }

        public ICommand EnableTestModeCommand => enableTestModeCommand ??= new AsyncCommand(() =>
            RunAsync("Enable test mode", deviceService.Driver.Prosthesis.MyoPlusMaster.TestInterface.EnableAsync()), onException: DebugExceptionHelper.OnException);

        public ICommand DisableTestModeCommand => disableTestModeCommand ??= new AsyncCommand(() =>
            RunAsync("Disable test mode", deviceService.Driver.Prosthesis.MyoPlusMaster.TestInterface.DisableAsync()), onException: DebugExceptionHelper.OnException);

        public ICommand SetTrModeCommand => setTrModeCommand ??= new AsyncCommand(() =>
            RunAsync("TR mode", deviceService.Driver.Prosthesis.SetProsthesisControlModeForCuffAsync(ProsthesisControlMode.TransradialMode)), onException: DebugExceptionHelper.OnException);

        public ICommand SetThModeCommand => setThModeCommand ??= new AsyncCommand(() =>
            RunAsync("TH mode", deviceService.Driver.Prosthesis.SetProsthesisControlModeForCuffAsync(ProsthesisControlMode.TranshumeralMode)), onException: DebugExceptionHelper.OnException);

        public override void OnResume()
        {
            base.OnResume();
            var master = deviceService.Driver.Prosthesis.MyoPlusMaster;
            DeviceInfos = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Firmware", master.FirmwareVersion.ToString()),
                new KeyValuePair<string, string>("Hardware", master.HardwareVersion.ToString()),
                new KeyValuePair<string, string>("CP number", master.CpNumber.ToString()),
                new KeyValuePair<string, string>("Electrodes", master.NumberOfElectrodes.ToString()),
                new KeyValuePair<string, string>("Cuff", master.IsMyoCuff.ToString()),
                new KeyValuePair<string, string>("Amputation level", deviceService.Driver.Prosthesis.AmputationLevel.ToString()),
                new KeyValuePair<string, string>("Control mode", deviceService.Driver.Prosthesis.ProsthesisControlMode.ToString()),
            };
        }

        private async Task RunAsync(string action, Task<TaskResult> command)
        {
            State = $"{action}: {(await command).ResultType}";
        }
    }
}
