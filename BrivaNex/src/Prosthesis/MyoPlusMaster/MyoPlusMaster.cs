using BrivaNex.Commands;
using BrivaNex.Enumerations;
using BrivaNex.Events;
using BrivaNex.Prosthesis.Hand;
using BrivaNex.Prosthesis.MyoPlusMaster.EmbeddedSoftwareErrors;
using BrivaNex.Recordings;
using BrivaNex.TaskHandling;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace BrivaNex.Prosthesis.MyoPlusMaster
{
    /// <summary>
    /// The master unit: versions and status flags, transparent memory, classifier, test interface,
    /// the stored recordings (basic and user set) and the live values of the dump.
    /// </summary>
    public class MyoPlusMaster
    {
        private const int NUMBER_OF_TINY_MAVS = 8;
        private readonly BrivaNex driver;
        private bool isDigitalHandAttached;
        private List<EmbeddedSoftwareError> embeddedSoftwareErrors = new List<EmbeddedSoftwareError>();

        public MyoPlusMaster(BrivaNex driver)
        {
            this.driver = driver;
            TransparentMemory = new global::BrivaNex.TransparentMemory.TransparentMemory(driver);
            Classifier = new global::BrivaNex.Classifier.Classifier(driver);
            TestInterface = new global::BrivaNex.TestInterface.TestInterface(driver);
        }

        public event MyoSignalsReceivedEventHandler MyoSignalsReceived;
        public event RecognizedMotionClassChangedEventHandler RecognizedMotionClassChanged;
        public event IsDigitalHandAttachedChangedEventHandler IsDigitalHandAttachedChanged;

        public global::BrivaNex.TransparentMemory.TransparentMemory TransparentMemory { get; }
        public global::BrivaNex.Classifier.Classifier Classifier { get; }
        public global::BrivaNex.TestInterface.TestInterface TestInterface { get; }
        public BasicSet BasicSet { get; } = new BasicSet();
        public UserSet UserSet { get; } = new UserSet();

        public int CpNumber { get; private set; }
        public Version FirmwareVersion { get; private set; } = new Version(0, 0);
        public Version HardwareVersion { get; private set; } = new Version(0, 0);

        public bool IsDigitalHandAttached
        {
            get => isDigitalHandAttached;
            private set
            {
                if (isDigitalHandAttached == value)
                    return;
                isDigitalHandAttached = value;
                IsDigitalHandAttachedChanged?.Invoke(this, value);
            }
        }

        public bool IsRotatorAttached { get; private set; }
        public bool IsBebionicHandAttached => IsDigitalHandAttached && driver.Prosthesis.ProstheticHand is BebionicHand;
        public bool IsOpenOpenModeActive => driver.Prosthesis.ProstheticHand is BebionicHand bebionicHand && bebionicHand.IsOpenOpenModeActive;
        public bool IsStandardClassifierActive { get; private set; }
        public bool IsClassifierSaved { get; private set; }
        public bool IsBluetoothEnabled { get; private set; }
        public bool IsMyoCuff { get; private set; }
        public bool IsElectrodesMissing { get; private set; }
        public int NumberOfElectrodes { get; private set; }

        public bool RecordingsDoExist => BasicSet.Recordings.Any() || UserSet.Recordings.Any();
        public int RemainingRecordingCount { get; internal set; }

        public IEnumerable<EmbeddedSoftwareError> EmbeddedSoftwareErrors => embeddedSoftwareErrors;
        public bool HasEmbeddedSoftwareErrors => embeddedSoftwareErrors.Any();

        // Live values of the last dump
        public int ActiveElectrodes { get; private set; }
        public int ElectrodeSignalNoiseMask { get; private set; }
        public int CurrentProportion { get; private set; }
        public byte CurrentlyRecognizedMotionClassId { get; private set; }

        /// <summary>
        /// Reads versions, status, errors, transparent memory, classifier and recordings, in this
        /// order; false at the first that fails.
        /// </summary>
        public async Task<bool> InitializeAsync()
        {
            return (await ReadVersionAsync()).IsSuccess
                   && (await ReadStatusAsync()).IsSuccess
                   && (await ReadEmbeddedSoftwareErrorsAsync()).IsSuccess
                   && (await TransparentMemory.InitializeAsync()).IsSuccess
                   && (await Classifier.InitializeAsync()).IsSuccess
                   && (await ReadRecordingsAsync()).IsSuccess;
        }

        public async Task<TaskResult> ReadVersionAsync()
        {
            var result = await driver.SendCommandAsync(new IxravanCommand { CommandType = MasterCommandTypes.ReadVersion });
            if (result.ResultType != SendCommandResultType.Success)
                return TaskResult.FromSendCommandResult(result);

            var parts = Encoding.ASCII.GetString(result.IxravanCommand.Response.Payload ?? new byte[0]).Split(',');
            if (parts.Length < 3 || !int.TryParse(parts[0], out var cpNumber)
                                 || !Version.TryParse(parts[1], out var firmwareVersion)
                                 || !Version.TryParse(parts[2], out var hardwareVersion))
                return TaskResult.FailedResult();

            CpNumber = cpNumber;
            FirmwareVersion = firmwareVersion;
            HardwareVersion = hardwareVersion;
            return TaskResult.SuccessfulResult();
        }

        public async Task<TaskResult> ReadStatusAsync()
        {
            var result = await driver.SendCommandAsync(new IxravanCommand { CommandType = MasterCommandTypes.ReadStatus });
            var payload = result.IxravanCommand?.Response?.Payload;
            if (result.ResultType != SendCommandResultType.Success || payload == null || payload.Length < 2)
                return result.ResultType == SendCommandResultType.Success ? TaskResult.FailedResult() : TaskResult.FromSendCommandResult(result);

            var flags = payload[0];
            IsRotatorAttached = (flags & 0x02) != 0;
            IsStandardClassifierActive = (flags & 0x04) != 0;
            IsClassifierSaved = (flags & 0x08) != 0;
            IsBluetoothEnabled = (flags & 0x10) != 0;
            IsMyoCuff = (flags & 0x20) != 0;
            IsElectrodesMissing = (flags & 0x40) != 0;
            NumberOfElectrodes = payload[1];
            IsDigitalHandAttached = (flags & 0x01) != 0;
            return TaskResult.SuccessfulResult();
        }

        public async Task<TaskResult> ReadEmbeddedSoftwareErrorsAsync()
        {
            var result = await driver.SendCommandAsync(new IxravanCommand { CommandType = MasterCommandTypes.ReadEmbeddedSoftwareErrors });
            if (result.ResultType == SendCommandResultType.Success && result.IxravanCommand.Response.Payload?.Length > 0)
            {
                SetEmbeddedSoftwareErrors(result.IxravanCommand.Response.Payload[0]);
            }

            return TaskResult.FromSendCommandResult(result);
        }

        /// <summary>
        /// Reads the stored recordings and sorts them into the basic set (OT) and the user set.
        /// </summary>
        public async Task<TaskResult> ReadRecordingsAsync()
        {
            var result = await driver.SendCommandAsync(new IxravanCommand { CommandType = MasterCommandTypes.ListRecordings }, 6000);
            var payload = result.IxravanCommand?.Response?.Payload;
            if (result.ResultType != SendCommandResultType.Success || payload == null || payload.Length < 1)
                return result.ResultType == SendCommandResultType.Success ? TaskResult.FailedResult() : TaskResult.FromSendCommandResult(result);

            BasicSet.ClearRecordings();
            UserSet.ClearRecordings();
            RemainingRecordingCount = payload[0];
            var index = 1;
            while (index + 10 <= payload.Length)
            {
                var classCount = payload[index + 9];
                var recording = new Recording(
                    (HandPosition)(sbyte)payload[index + 3],
                    payload.Skip(index + 10).Take(classCount).Select(x => (ClassId)x).ToList(),
                    payload[index + 2],
                    (Issuer)payload[index + 4])
                {
                    Id = BitConverter.ToInt16(payload, index),
                    StoredDate = DateTimeOffset.FromUnixTimeSeconds(BitConverter.ToUInt32(payload, index + 5)).LocalDateTime
                };
                if (!BasicSet.AddRecording(recording))
                    UserSet.AddRecording(recording);
                index += 10 + classCount;
            }

            return TaskResult.SuccessfulResult();
        }

        public async Task<TaskResult> DeleteRecordingsAsync(IEnumerable<int> recordingIds)
        {
            var parameter = recordingIds.SelectMany(x => BitConverter.GetBytes((short)x)).ToArray();
            var result = await driver.SendCommandAsync(
                new IxravanCommand { CommandType = MasterCommandTypes.DeleteRecordings, Parameter = parameter }, 6000);
            if (result.ResultType == SendCommandResultType.Success)
                RemainingRecordingCount += parameter.Length / 2;
            return TaskResult.FromSendCommandResult(result);
        }

        public async Task<TaskResult> DeleteAllUserRecordingsAsync()
        {
            var result = await driver.SendCommandAsync(new IxravanCommand { CommandType = MasterCommandTypes.DeleteAllUserRecordings }, 6000);
            if (result.ResultType == SendCommandResultType.Success)
            {
                RemainingRecordingCount += UserSet.Recordings.Count;
                UserSet.ClearRecordings();
            }
            return TaskResult.FromSendCommandResult(result);
        }

        public async Task<TaskResult> WriteBluetoothModeAsync(bool enabled)
        {
            var result = await driver.SendCommandAsync(new IxravanCommand
            {
                CommandType = MasterCommandTypes.WriteBluetoothMode,
                Parameter = new[] { (byte)(enabled ? 1 : 0) }
            });
            if (result.ResultType == SendCommandResultType.Success)
                IsBluetoothEnabled = enabled;
            return TaskResult.FromSendCommandResult(result);
        }

        /// <summary>
        /// Parses a dump frame (stream positioned after the type byte); the items come one byte
        /// each in the order "di" sets: 8 tiny MAVs, ActClass, RemClasses, ActProp, PrepTime,
        /// RecTime (100 ms units), ActiveInputs, ChannelMask, warning bytes 1/2, error bytes 1/2.
        /// </summary>
        public void ParseDump(MemoryStream data)
        {
            var items = new byte[NUMBER_OF_TINY_MAVS + 11];
            if (data.Read(items, 0, items.Length) < items.Length)
                return;

            var signals = items.Take(NUMBER_OF_TINY_MAVS).Select(x => x / 255f * 5f).ToArray();
            var recognizedClass = items[8];
            var remainingClasses = items[9];
            CurrentProportion = items[10];
            var remainingPreparationTime = TimeSpan.FromMilliseconds(items[11] * 100);
            var remainingRecordingTime = TimeSpan.FromMilliseconds(items[12] * 100);
            ActiveElectrodes = items[13];
            ElectrodeSignalNoiseMask = items[14];
            SetEmbeddedSoftwareErrors(items[17]);

            if (recognizedClass != CurrentlyRecognizedMotionClassId)
            {
                var previous = CurrentlyRecognizedMotionClassId;
                CurrentlyRecognizedMotionClassId = recognizedClass;
                RecognizedMotionClassChanged?.Invoke(this, previous, recognizedClass);
            }

            MyoSignalsReceived?.Invoke(this, signals, remainingRecordingTime, remainingPreparationTime,
                (byte)ElectrodeSignalNoiseMask, (byte)ActiveElectrodes, remainingClasses);
        }

        private void SetEmbeddedSoftwareErrors(byte errorMask)
        {
            var errors = new List<EmbeddedSoftwareError>
            {
                new PatternRecognitionInitError(), new PatternRecognitionTaskError(), new RealTimeTaskError(),
                new MyoBockTaskError(), new HostCommunicationTaskError(), new MotionConversionInitError(),
                new MotionConversionTaskError()
            };
            embeddedSoftwareErrors = errors.Where(x => (errorMask & (1 << x.BitFlagIndex)) != 0).ToList();
        }
    }
}
