/*
 * Models a whole prosthesis on top of the shared driver. It owns the MyoPlus master and the
 * battery from construction, and builds the hand and rotator objects during InitializeAsync.
 * InitializeAsync must run after construction and follows a fixed order: master initialization,
 * amputation side from transparent memory, hand choice (from the attached hand's firmware or else
 * the stored configuration), rotator, writing the detected hardware back to memory, battery, then
 * control mode and amputation level. The remaining methods each send one command through the
 * driver and wrap the outcome in a TaskResult; some also read or write the master's transparent
 * memory custom information.
 */
using BrivaNex.Commands;
using BrivaNex.Enumerations;
using BrivaNex.Prosthesis.Hand;
using BrivaNex.TaskHandling;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace BrivaNex.Prosthesis
{
    public class Prosthesis
    {
        /// <summary>
        /// Single command channel for the device; the same instance is passed to the master and
        /// battery here and to every hand and rotator created later.
        /// </summary>
        private readonly BrivaNex driver;

        /// <summary>
        /// After construction only the master and battery exist; ProstheticHand and Rotator stay
        /// null until InitializeAsync or the Initialize...Async helpers assign them.
        /// </summary>
        public Prosthesis(BrivaNex driver)
        {
            this.driver = driver;
            this.MyoPlusMaster = new MyoPlusMaster.MyoPlusMaster(driver);
            Battery = new Battery(driver);
        }

        /// <summary>
        /// Derived from the control mode at the end of InitializeAsync; the internal setter lets
        /// other code in this assembly change it afterwards.
        /// </summary>
        public AmputationLevel AmputationLevel { get; internal set; }

        /// <summary>
        /// Taken from IsRightHandedProsthesis during InitializeAsync, and changed afterwards only
        /// through SetAmputationSideAndUpdateTransparentMemoryAsync.
        /// </summary>
        public AmputationSide AmputationSide { get; private set; }

        public Battery Battery { get; }

        public MyoPlusMaster.MyoPlusMaster MyoPlusMaster { get; }

        public ProstheticHand ProstheticHand { get; private set; }

        public Rotator Rotator { get; private set; }

        public ProsthesisControlMode ProsthesisControlMode { get; private set; }

        /// <summary>
        /// Sends PT with the duration as its single parameter byte. The 20_000 timeout is longer
        /// than the 6_000 used by the other commands here, and the driver result is converted
        /// without further checks.
        /// </summary>
        public async Task<TaskResult> ConnectToTerminalDeviceAsync(byte duration)
        {
            IxravanCommand command = new IxravanCommand
            {
                CommandType = "PT",
                Parameter = new[] { duration }
            };
            SendCommandResult<IxravanCommand> result = await this.driver.SendCommandAsync(command, 20_000);
            return TaskResult.FromSendCommandResult(result);
        }

        /// <summary>
        /// Returns false as soon as the master, the hand firmware query, an attached rotator or the
        /// battery fails to initialize. Failure of a configured but unattached rotator, of the
        /// memory write or of the control-mode read does not stop it.
        /// </summary>
        public async Task<bool> InitializeAsync()
        {
            if(!await this.MyoPlusMaster.InitializeAsync())
            {
                return false;
            }

            // Relies on the master having loaded transparent memory in the step just above.
            AmputationSide = MyoPlusMaster.TransparentMemory.CustomInformation.IsRightHandedProsthesis ? AmputationSide.Right : AmputationSide.Left;

            if(this.MyoPlusMaster.IsDigitalHandAttached)
            {
                // A connected digital hand reports its own firmware, so that report takes
                // precedence over the terminal device type stored in memory.
                TaskResult<string> versionResult = await GetAttachedProsthesisHandFirmwareVersionAsync();
                if(versionResult.ResultType != TaskResultType.Success)
                {
                    return false;
                }

                DeviceVersion version = DeviceVersion.FromString(versionResult.Payload);
                // The CP number picks the class: a listed Bebionic number gives a BebionicHand, a
                // listed Myobock number a known MyoBockHand, and any other number falls back to a
                // MyoBockHand marked unknown; the version is stored in all three cases.
                if(BebionicHand.BebionicFirmwareNumbers.Contains(version.CpNumber))
                {
                    await InitializeProstheticHandAsync<BebionicHand>();
                    this.ProstheticHand.Version = version;
                    this.ProstheticHand.IsUnkownProstheticHand = false;
                }
                else if(MyoBockHand.IxravanFirmwareNumbers.Contains(version.CpNumber))
                {
                    await InitializeProstheticHandAsync<MyoBockHand>();
                    this.ProstheticHand.Version = version;
                    this.ProstheticHand.IsUnkownProstheticHand = false;
                }
                else
                {
                    await InitializeProstheticHandAsync<MyoBockHand>();
                    this.ProstheticHand.Version = version;
                    this.ProstheticHand.IsUnkownProstheticHand = true;
                }
            }
            else if(this.MyoPlusMaster.TransparentMemory.CustomInformation.ProsthesisIsConfigured)
            {
                // Without a digital hand the stored type decides. NotDefined creates no hand, so
                // ProstheticHand keeps its previous value (null on a first call), and an unlisted
                // enum value throws.
                switch(this.MyoPlusMaster.TransparentMemory.CustomInformation.TerminalDeviceType)
                {
                    case TerminalDeviceType.NotDefined:
                        break;
                    case TerminalDeviceType.Myobock:
                        await InitializeProstheticHandAsync<MyoBockHand>();
                        this.ProstheticHand.IsUnkownProstheticHand = false;
                        break;
                    case TerminalDeviceType.Bebionic:
                        await InitializeProstheticHandAsync<BebionicHand>();
                        this.ProstheticHand.IsUnkownProstheticHand = false;
                        break;
                    case TerminalDeviceType.OtherHand:
                        await InitializeProstheticHandAsync<MyoBockHand>();
                        this.ProstheticHand.IsUnkownProstheticHand = true;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                // there is no hand attached and no hand is configured
                await InitializeProstheticHandAsync<MyoBockHand>();
                this.ProstheticHand.IsUnkownProstheticHand = true;
            }

            // An attached rotator must initialize successfully. Without one, a rotator is still
            // created when the configuration does not mark rotation deactivated, but its result is
            // ignored; for an unconfigured prosthesis Rotator stays unset.
            if(this.MyoPlusMaster.IsRotatorAttached)
            {
                TaskResult rotatorResult = await InitializeRotatorAsync<Rotator>();
                if(rotatorResult.ResultType != TaskResultType.Success)
                {
                    return false;
                }
            }
            else if(this.MyoPlusMaster.TransparentMemory.CustomInformation.ProsthesisIsConfigured)
            {
                // we assume rotation deactivation was missed during configuration and thus not saved to transparent memory
                if(!this.MyoPlusMaster.TransparentMemory.CustomInformation.RotationIsDeactivated)
                {
                    await InitializeRotatorAsync<Rotator>();
                }
            }

            // Must follow hand and rotator selection, because it writes their detected types back
            // into transparent memory.
            await AdaptProsthesisConfigurationAsync();

            TaskResult batteryInitializationResult = await this.Battery.InitializeAsync();
            if(batteryInitializationResult.ResultType != TaskResultType.Success)
            {
                return false;
            }

            // set prosthesis mode
            TaskResult<ProsthesisControlMode> prosthesisControlModeResult = await GetProsthesisControlModeAsync();
            // Only Payload is used here; the result type is not checked.
            this.ProsthesisControlMode = prosthesisControlModeResult.Payload;
            // Any mode other than TranshumeralMode, DefaultMode included, maps to Transradial.
            if(this.ProsthesisControlMode == ProsthesisControlMode.TranshumeralMode)
            {
                this.AmputationLevel = AmputationLevel.Transhumeral;
            }
            else
            {
                this.AmputationLevel = AmputationLevel.Transradial;
            }

            return true;
        }

        /// <summary>
        /// Syncs transparent memory with the detected hardware, and only for a configured
        /// prosthesis. An attached rotator clears RotationIsDeactivated, and an attached digital
        /// hand sets TerminalDeviceType from the ProstheticHand class and its unknown flag. The
        /// custom information is then written whether or not anything changed, and the write result
        /// is discarded.
        /// </summary>
        private async Task AdaptProsthesisConfigurationAsync()
        {
            if(this.MyoPlusMaster.TransparentMemory.CustomInformation.ProsthesisIsConfigured)
            {
                if(this.MyoPlusMaster.IsRotatorAttached)
                {
                    this.MyoPlusMaster.TransparentMemory.CustomInformation.RotationIsDeactivated = false;
                }

                if(this.MyoPlusMaster.IsDigitalHandAttached)
                {
                    if(this.ProstheticHand is BebionicHand)
                    {
                        this.MyoPlusMaster.TransparentMemory.CustomInformation.TerminalDeviceType = TerminalDeviceType.Bebionic;
                    }
                    else if(this.ProstheticHand is MyoBockHand)
                    {
                        if(this.ProstheticHand.IsUnkownProstheticHand)
                        {
                            this.MyoPlusMaster.TransparentMemory.CustomInformation.TerminalDeviceType = TerminalDeviceType.OtherHand;
                        }
                        else
                        {
                            this.MyoPlusMaster.TransparentMemory.CustomInformation.TerminalDeviceType = TerminalDeviceType.Myobock;
                        }
                    }
                }
                await this.MyoPlusMaster.TransparentMemory.CustomInformation.WriteAsync(6_000);
            }
        }

        /// <summary>
        /// Creates THand through its constructor that takes the driver, so any THand used here
        /// needs such a constructor or Activator throws. ProstheticHand is replaced only after the
        /// hand's own InitializeAsync completes, and that outcome is not inspected.
        /// </summary>
        public async Task InitializeProstheticHandAsync<THand>() where THand : ProstheticHand
        {
            ProstheticHand hand = (THand)Activator.CreateInstance(typeof(THand), this.driver);
            await hand.InitializeAsync();
            this.ProstheticHand = hand;
        }

        /// <summary>
        /// Unlike the hand helper, this assigns Rotator even when initialization fails, and it
        /// passes the result back to the caller.
        /// </summary>
        public async Task<TaskResult> InitializeRotatorAsync<TRotator>() where TRotator : Rotator
        {
            Rotator rotator = (TRotator)Activator.CreateInstance(typeof(TRotator), this.driver);
            TaskResult initializaitonResult = await rotator.InitializeAsync();
            this.Rotator = rotator;
            return initializaitonResult;
        }

        /// <summary>
        /// The in-memory side and the IsRightHandedProsthesis flag change before the write, so a
        /// failed write leaves them differing from the device.
        /// </summary>
        public async Task<TaskResult> SetAmputationSideAndUpdateTransparentMemoryAsync(AmputationSide amputationSide)
        {
            AmputationSide = amputationSide;

            this.MyoPlusMaster.TransparentMemory.CustomInformation.IsRightHandedProsthesis = amputationSide == AmputationSide.Right;
            return await this.MyoPlusMaster.TransparentMemory.CustomInformation.WriteAsync(6_000);
        }

        public async Task<TaskResult<string>> GetAttachedProsthesisHandFirmwareVersionAsync()
        {
            SendCommandResult<IxravanCommand> result = await this.driver.SendCommandAsync(new IxravanCommand { CommandType = "Pv" }, 6_000);
            // Requires a successful reply with more than three payload bytes. A 3-byte reply
            // fails, while a 4-byte reply is decoded whole as UTF-8 and returned for
            // DeviceVersion.FromString to parse.
            if(result.ResultType == SendCommandResultType.Success && result.IxravanCommand.Response.Payload != null && result.IxravanCommand.Response.Payload.Length > 3)
            {
                string version = Encoding.UTF8.GetString(result.IxravanCommand.Response.Payload, 0, result.IxravanCommand.Response.Payload.Length);
                return new TaskResult<string> { ResultType = TaskResultType.Success, Payload = version };
            }

            return new TaskResult<string> { ResultType = TaskResultType.Failed, Payload = null };
        }

        /// <summary>
        /// Needs firmware version >= 2.0 for TM2021
        /// </summary>
        private async Task<TaskResult<ProsthesisControlMode>> GetProsthesisControlModeAsync()
        {
            if(this.MyoPlusMaster.FirmwareVersion.Major < 2)
            {
                // as it is not supported by the MyoPlus master, we assume it is TransradialMode
                return TaskResult<ProsthesisControlMode>.SuccessfulResult(ProsthesisControlMode.TransradialMode);
            }
            // DefaultMode remains the payload when the command fails or returns no payload;
            // otherwise the first reply byte is cast straight to the enum without a range check.
            ProsthesisControlMode prosthesisControlMode = ProsthesisControlMode.DefaultMode;
            SendCommandResult<IxravanCommand> result = await this.driver.SendCommandAsync(new IxravanCommand { CommandType = "Pm" }, 6_000);
            if(result.ResultType == SendCommandResultType.Success && result.IxravanCommand.Response.Payload != null)
            {
                prosthesisControlMode = (ProsthesisControlMode)result.IxravanCommand.Response.Payload[0];
            }
            return new TaskResult<ProsthesisControlMode> { ResultType = TaskResultType.Failed, Payload = prosthesisControlMode };
        }

        /// <summary>
        /// Needs firmware version >= 2.0 for TM2021
        /// </summary>
        public async Task<TaskResult> SetProsthesisControlModeForCuffAsync(ProsthesisControlMode prosthesisControlMode)
        {
            // DefaultMode is rejected before the firmware check, so callers get the exception even
            // on old firmware.
            if(prosthesisControlMode == ProsthesisControlMode.DefaultMode)
            {
                throw new ArgumentException("ProsthesisControlMode must be transhumeral or transradial.");
            }

            if(this.MyoPlusMaster.FirmwareVersion.Major < 2)
            {
                // some devices and hands do not support the command, so we just don't send it as their settings  stay valid when the units are stored
                return TaskResult.SuccessfulResult();
            }

            // The enum value is sent as a single byte, so its underlying values must fit in a
            // byte.
            IxravanCommand command = new IxravanCommand
            {
                CommandType = "PM",
                Parameter = new byte[] { (byte)prosthesisControlMode }
            };
            SendCommandResult< IxravanCommand> result = await this.driver.SendCommandAsync(command, 6_000);
            return TaskResult.FromSendCommandResult(result);
        }

        /// <summary>
        /// Needs firmware version >= 2.0 for TM2021
        /// </summary>
        public async Task<TaskResult<ElbowType>> GetProsthesisElbowTypeAsync()
        {
            // Unlike the control-mode read, there is no firmware gate. A successful reply has its
            // first byte cast to ElbowType; any other outcome returns Failed with the default
            // ElbowType payload.
            SendCommandResult<IxravanCommand> result = await this.driver.SendCommandAsync(new IxravanCommand { CommandType = "Pd" }, 6_000);
            if(result.ResultType == SendCommandResultType.Success && result.IxravanCommand.Response.Payload != null)
            {
                ElbowType elbowType = (ElbowType)result.IxravanCommand.Response.Payload[0];
                return new TaskResult<ElbowType> { ResultType = TaskResultType.Success, Payload = elbowType };
            }

            return new TaskResult<ElbowType> { ResultType = TaskResultType.Failed };
        }

        /// <summary>
        /// Needs firmware version >= 2.0 for TM2021
        /// </summary>
        public async Task<TaskResult> SetProsthesisElbowTypeAsync(ElbowType elbowType)
        {
            // Mirrors the Pd read: the elbow type is sent as a single byte under PD.
            byte[] parameter = new byte[] { (byte)elbowType };
            SendCommandResult<IxravanCommand> result = await this.driver.SendCommandAsync(new IxravanCommand { CommandType = "PD", Parameter = parameter }, 6_000);
            return TaskResult.FromSendCommandResult(result);
        }
    }
}
