/*
 * Builds a snapshot of the connected prosthesis and stores it locally as a JSON record.
 * RetrieveAndSaveDeviceDataAsync keeps the given device service in a field and checks for a
 * signed-in user. CreateDeviceData then fills a DeviceDataModel in a fixed order: metadata from
 * the discovered device, then configuration, recordings, the error log and status flags from the
 * driver, and finally activity counters. The model is serialized, written as an unsynchronized
 * LocalDeviceData record tagged with the user id, and announced through NewLogRetrieved. Failures
 * inside the build and save path are logged as warnings and reported as null or false rather than
 * thrown.
 */
using MELTAZA.LANLEBEX.Core.Trace;
using MELTAZA.LANLEBEX.Storage.Core;
using WelmeVel.Api.AuthService;
using WelmeVel.Api.DeviceDataModels;
using WelmeVel.Core.Entities;
using WelmeVel.Core.Models;
using WelmeVel.Core.Services.Interfaces;
using BrivaNex;
using BrivaNex.Enumerations;
using BrivaNex.LogFile;
using BrivaNex.Prosthesis.Hand;
using BrivaNex.TaskHandling;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Vienna.Core.Services;

namespace WelmeVel.Core.Services
{
    /// <summary>
    /// Represents the data helper service for device data.
    /// </summary>
    public class DeviceDataHelperService: IDeviceDataHelperService
    {
        #region Members

        private readonly IAuthService authService;
        /// <summary>
        /// Not set by the constructor. RetrieveAndSaveDeviceDataAsync assigns it before any private
        /// builder runs, and every builder reads the driver through it, so the builders only work
        /// when reached from that method.
        /// </summary>
        private IMyonicDeviceService myonicDeviceService;
        private readonly IStorageService storageService;
        private readonly ISystemService systemService;
        private readonly ITrace trace;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an instance of DeviceDataHelperService
        /// </summary>
        /// <param name="authService">An instance of classes implementing IAuthService</param>
        /// <param name="storageService">An instance of classes implementing IStorageService</param>
        /// /// <param name="trace">An instance of classes implementing ITrace</param>
        /// /// <param name="systemService">An instance of classes implementing ISystemService</param>
        public DeviceDataHelperService(IAuthService authService, IStorageService storageService, ITrace trace, ISystemService systemService)
        {
            this.authService = authService;
            this.storageService = storageService;
            this.trace = trace;
            this.systemService = systemService;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Raised when a new log was created.
        /// </summary>
        public event EventHandler<LocalDeviceData> NewLogRetrieved;

        /// <summary>
        /// Load device data from the driver and save it.
        /// </summary>
        /// /// <param name="deviceService">An instance of classes implementing IMyonicDeviceService</param>
        public async Task<bool> RetrieveAndSaveDeviceDataAsync(IMyonicDeviceService deviceService)
        {
            try
            {
                myonicDeviceService = deviceService;
                // The current user id acts as the gate: null or empty means nobody is signed in,
                // and the method returns false before touching the device. CreateDeviceData asks
                // for the id again to fill the model's UserId.
                var token = await authService.GetCurrentUserId();

                if (string.IsNullOrEmpty(token))
                {
                    return false;
                }

                // CreateDeviceData catches its own failures and returns null, so a device read
                // problem shows up here as null rather than as an exception.
                DeviceDataModel model = await CreateDeviceData();

                if (model == null)
                {
                    return false;
                }

                var data = JsonConvert.SerializeObject(model);

                // IsSynchronized starts false so the record counts as pending upload. TimeStamp
                // reuses the model's UTC CreationDate, so the stored record and its payload carry
                // the same time.
                LocalDeviceData dataLog = new LocalDeviceData
                {
                    Data = data,
                    TimeStamp = model.CreationDate,
                    IsSynchronized = false,
                    UserId = token
                };

                await storageService.WriteToDatabaseAsync(dataLog);

                // The event fires only after the database write has completed, so listeners
                // receive a record that is already stored.
                OnNewLogRetrieved(dataLog);

                return true;
            }
            catch (Exception)
            {
                // Any exception from the auth, serialization or storage steps ends here and
                // becomes false. The exception itself is not passed to the trace.
                trace.LogWarning("Problem saving device data", nameof(DeviceDataHelperService));
                return false;
            }
        }

        /// <summary>
        /// Raises NewLogRetrieved event with new local device data.
        /// </summary>
        /// <param name="e">New local device data</param>
        protected virtual void OnNewLogRetrieved(LocalDeviceData e)
        {
            // When no handler is attached, the null-conditional call does nothing.
            NewLogRetrieved?.Invoke(this, e);
        }

        /// <summary>
        /// Adds recordings and movement qualities to device data.
        /// </summary>
        /// <param name="deviceData">Device data model</param>
        private async Task AddDeviceData(DeviceDataModel deviceData)
        {
            // The last-access time recorded in the device's transparent memory is converted to UTC
            // before it is stored.
            deviceData.LastAccessDateTime = myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.SystemInformation.Timestamp.ToUniversalTime();
            deviceData.LastAccessOTName = myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.SystemInformation.OtName;

            deviceData.AppName = systemService.ApplicationName;
            // A null application name or version becomes an empty string, so the serialized model
            // does not carry null for these two fields.
            if (deviceData.AppName == null)
            {
                deviceData.AppName = "";
            }

            deviceData.AppVersion = systemService.BuildVersion;
            if (deviceData.AppVersion == null)
            {
                deviceData.AppVersion = "";
            }

            // The list is created empty up front, so it exists even when the basic set or its
            // recordings are null and the pattern match below fails.
            deviceData.BasicSetRecordings = new List<RecordingData>();

            if (myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.BasicSet?.Recordings is IReadOnlyList<BrivaNex.Recordings.Recording> basicSetRecordings)
            {
                foreach (var recording in basicSetRecordings)
                {
                    var movementPattern = new List<string>();
                    for (int i = 0; i < recording.MovementPatternIds.Count; i++)
                    {
                        // Each movement pattern id is turned into its ClassId enum name. An id
                        // with no matching enum member becomes an empty string, which keeps the
                        // list the same length as MovementPatternIds.
                        var patternName = Enum.GetName(typeof(ClassId), recording.MovementPatternIds[i]) ?? "";
                        movementPattern.Add(patternName);
                    }

                    deviceData.BasicSetRecordings.Add(new RecordingData
                    {
                        Id = recording.Id,
                        StoredDate = recording.StoredDate?.ToUniversalTime(),
                        HandPosition = recording.HandPosition.ToString(),
                        MovementPattern = movementPattern,
                        Position = recording.Position,
                    });
                }
            }

            // Trim strips padding around the stored prosthesis name.
            deviceData.ProsthesisName = myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.ProsthesisName.Name.Trim();
            deviceData.ActiveElectrodes = myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.NumberOfElectrodes;
            deviceData.BatteryLevel = myonicDeviceService.Driver.Prosthesis.Battery.Level;
            deviceData.AmputationSide = myonicDeviceService.Driver.Prosthesis.AmputationSide.ToString();
            deviceData.AmputationLevel = myonicDeviceService.Driver.Prosthesis.AmputationLevel.ToString();
            deviceData.ClassifierType = myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.ClassifierType.ToString();

            // The error log is read before the status flags and hand details, and an exception in
            // it aborts the whole build.
            await AddErrorLog(deviceData);

            // AddStatusErrorByte tolerates a missing hand; the null branch below fills the
            // hand fields with defaults in that case.
            AddStatusErrorByte(deviceData);
            if (myonicDeviceService.Driver.Prosthesis.ProstheticHand != null)
            {
                // Keeps only the text after the last dot of the hand's ToString, e.g.
                // "A.B.SomeHand" gives "SomeHand". With no dot, LastIndexOf returns -1 and
                // Substring(0) keeps the whole string.
                var index = myonicDeviceService.Driver.Prosthesis.ProstheticHand.ToString().LastIndexOf('.');
                deviceData.ProstheticHand = myonicDeviceService.Driver.Prosthesis.ProstheticHand.ToString().Substring(index + 1);
                // The value is joined as CpNumber,FirmwareVersion. If Version is null, both parts
                // are empty and the result is just a comma.
                deviceData.FirmwareVersionHand = myonicDeviceService.Driver.Prosthesis.ProstheticHand.Version?.CpNumber.ToString() + "," + myonicDeviceService.Driver.Prosthesis.ProstheticHand.Version?.FirmwareVersion;
            }
            else
            {
                deviceData.ProstheticHand = "";
                deviceData.FirmwareVersionHand = "";
                deviceData.GripperSpeed = 0;
            }
            // Gripper speed is overwritten only when a hand and its speed scaling are both
            // present, and the percentage is truncated to int.
            if (myonicDeviceService.Driver.Prosthesis.ProstheticHand != null && myonicDeviceService.Driver.Prosthesis.ProstheticHand.SpeedScaling != null)
            {
                deviceData.GripperSpeed = (int)myonicDeviceService.Driver.Prosthesis.ProstheticHand.SpeedScaling.Percentage;
            }

            // RotatorSpeed is assigned only when a rotator exists; otherwise it keeps the value
            // the new model starts with.
            if (myonicDeviceService.Driver.Prosthesis.Rotator != null)
            {
                deviceData.RotatorSpeed = (int)myonicDeviceService.Driver.Prosthesis.Rotator?.SpeedScaling.RawValue;
            }

            // The classifier's majority-vote pool size is mapped back to its setting through
            // MajorityVoting.FromPoolSize and stored as that setting's integer value.
            deviceData.MajorityVote = (int)Models.MajorityVoting.FromPoolSize(myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.PoolSizeForMajorityVoting).Setting;
            deviceData.NoiseRecognitionLimit = myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.NoiseRecognitionThreshold;
            deviceData.MinContraction = (int)myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.NoMoveDecisionThreshold;
            // Glove mode is read only from a BebionicHand. Any other hand type, or no hand, gives
            // false.
            deviceData.GloveMode = (myonicDeviceService.Driver.Prosthesis.ProstheticHand as BebionicHand)?.IsGloveGripEnabled ?? false;

            // ControlOfBebionicHand is a display string chosen by the open-open mode flag: active
            // gives "Classic control" and inactive gives "Movement patterns".
            if (myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.IsOpenOpenModeActive)
            {
                deviceData.ControlOfBebionicHand = "Classic control";
            }
            else
            {
                deviceData.ControlOfBebionicHand = "Movement patterns";
            }

            // User-set recordings are converted exactly like the basic-set recordings above. The
            // list stays empty if the user set or its recordings are missing.
            deviceData.UserSetRecordings = new List<RecordingData>();

            if (myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.UserSet?.Recordings is IReadOnlyList<BrivaNex.Recordings.Recording> userSetRecordings)
            {
                foreach (var recording in userSetRecordings)
                {
                    var movementPattern = new List<string>();
                    for (int i = 0; i < recording.MovementPatternIds.Count; i++)
                    {
                        var patternName = Enum.GetName(typeof(ClassId), recording.MovementPatternIds[i]) ?? "";
                        movementPattern.Add(patternName);
                    }

                    deviceData.UserSetRecordings.Add(new RecordingData
                    {
                        Id = recording.Id,
                        StoredDate = recording.StoredDate?.ToUniversalTime(),
                        HandPosition = recording.HandPosition.ToString(),
                        MovementPattern = movementPattern,
                        Position = recording.Position,
                    });
                }
            }

            // Overlay rows are keyed by the ClassId name of their row index, so row 0 maps to the
            // enum member with value 0 and an index without a member maps to the empty string.
            // Keys must be distinct, because Dictionary.Add throws on a repeat.
            deviceData.Overlays = new Dictionary<string, float[]>();

            for (int i = 0; i < myonicDeviceService.Overlays.GetLength(0); i++)
            {
                var className = Enum.GetName(typeof(ClassId), i) ?? "";
                deviceData.Overlays.Add(className, myonicDeviceService.Overlays[i]);
            }

            deviceData.MovementQuality = new Dictionary<string, double>();
            // Movement quality is optional: when the classifier has none, the dictionary stays
            // empty. Its keys are converted to ClassId names the same way as the overlays.
            if (myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.MovementQuality != null)
            {
                foreach (var pair in myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.Classifier.MovementQuality)
                {
                    var className = Enum.GetName(typeof(ClassId), pair.Key) ?? "";
                    deviceData.MovementQuality.Add(className, pair.Value);
                }
            }
        }

        /// <summary>
        /// Creates the device data model from the connected device.
        /// </summary>
        /// <returns>The device data model, or null if loading failed</returns>
        private async Task<DeviceDataModel> CreateDeviceData()
        {
            // Order matters. AddMetaData sets CreationDate and the device identity first,
            // AddDeviceData reads configuration and logs, and AddActivityData runs last because it
            // clears the device's activity log after reading it. Any exception in these steps is
            // logged and turned into null.
            try
            {
                var deviceData = new DeviceDataModel();
                deviceData.UserId = await authService.GetCurrentUserId();
                AddMetaData(deviceData);
                await AddDeviceData(deviceData);
                await AddActivityData(deviceData);
                return deviceData;
            }
            catch (Exception)
            {
                trace.LogWarning("Problem loading device data", nameof(DeviceDataHelperService));
                return null;
            }
        }

        /// <summary>
        /// Initializes and sets activity log item.
        /// </summary>
        /// <param name="deviceData">Device data model</param>
        private void InitActivityLog(DeviceDataModel deviceData)
        {
            // Every tracked motion starts at zero, so the model has the full key set whenever the
            // device counters are not taken over.
            deviceData.ActivityCounter = new Dictionary<string, uint>()
            {
                { MotionId.GloveMode.ToString(), 0 },
                { MotionId.MbFutureMot1.ToString(), 0 },
                { MotionId.OpenHand.ToString(), 0 },
                { MotionId.TripodGrip.ToString(), 0 },
                { MotionId.MbFutureMot3.ToString(), 0 },
                { MotionId.ActiveIndex.ToString(), 0 },
                { MotionId.PrecisionOpen.ToString(), 0 },
                { MotionId.PrecisionClose.ToString(), 0 },
                { MotionId.PowerGrip.ToString(), 0 },
                { MotionId.RotateLeft.ToString(), 0 },
                { MotionId.RotateRight.ToString(), 0 }
            };
        }

        /// <summary>
        /// Adds activity data to device data.
        /// </summary>
        /// <param name="deviceData">Device data model</param>
        private async Task AddActivityData(DeviceDataModel deviceData)
        {
            InitActivityLog(deviceData);

            // ActivityLog reads through the same driver. ReadLogFileEntryAsync(1, 0) fills its
            // ActivityCounter.
            var activityLog = new ActivityLog(myonicDeviceService.Driver);

            var readResult = await activityLog.ReadLogFileEntryAsync(1, 0);
            if (readResult.ResultType == TaskResultType.Success)
            {
                // Counters are taken over only when their total is above zero and clearing the
                // device log succeeded. If the read fails, the total is zero or the clear fails,
                // the zeroed defaults stay. Because of the clear, each retrieval reports the
                // activity since the previous successful clear.
                if (activityLog.ActivityCounter.Sum(x => x.Value) > 0)
                {
                    // clear activity log
                    var clearResult = await activityLog.ClearLogFileEntryAsync(1);
                    if (clearResult.ResultType == TaskResultType.Success)
                    {
                        deviceData.ActivityCounter = activityLog.ActivityCounter;
                    }
                }
            }
        }

        /// <summary>
        /// Adds error data to device data.
        /// </summary>
        /// <param name="deviceData">Device data model</param>
        private async Task AddErrorLog(DeviceDataModel deviceData)
        {
            // The model's list is replaced with an empty one before reading, so earlier entries
            // never carry over.
            deviceData.ErrorLog = new List<ErrorData>();
            var errorLogFile = new ErrorLog(myonicDeviceService.Driver);

            var entryCount = await errorLogFile.ReadNumberOfLogFileEntriesAsync(0);
            if (entryCount.ResultType == TaskResultType.Success)
            {
                // Entries are read one by one for indices 0 to Payload - 1, and each read
                // accumulates into ErrorLogData. The loop is skipped when the count read fails.
                for (int i = 0; i < entryCount.Payload; i++)
                {
                    await errorLogFile.ReadLogFileEntryAsync(0, i);
                }
            }

            foreach (var log in errorLogFile.ErrorLogData)
            {
                // Each entry is split on ':' and the first two parts become code and message, e.g.
                // "E12:Low battery" gives code "E12" and message "Low battery". Text after a
                // second colon is dropped. An entry without a colon makes splitLog[1] throw, which
                // CreateDeviceData turns into null.
                var splitLog = log.Split(':');
                deviceData.ErrorLog.Add(new ErrorData
                {
                    ErrorCode = splitLog[0],
                    Message = splitLog[1],
                });
            }
        }

        /// <summary>
        /// Adds device information to device data.
        /// </summary>
        /// <param name="deviceData">Device data model</param>
        private void AddMetaData(DeviceDataModel deviceData)
        {
            // CreationDate is taken in UTC and later becomes the stored record's TimeStamp.
            deviceData.CreationDate = DateTime.Now.ToUniversalTime();
            // DiscoveredName is split at its last underscore: "ABC_DEF_123 " gives DeviceIdMaster
            // "ABC_DEF" and SerialNumberMaster "123". With no underscore, lastIndex is -1 and
            // Substring(0, -1) throws.
            var lastIndex = myonicDeviceService.SelectedDevice.DiscoveredName.LastIndexOf('_');
            deviceData.DeviceIdMaster = myonicDeviceService.SelectedDevice.DiscoveredName.Substring(0, lastIndex);
            deviceData.SerialNumberMaster = myonicDeviceService.SelectedDevice.DiscoveredName.Substring(lastIndex + 1).Trim();
            // Each snapshot gets a fresh Guid, so repeated retrievals from one device yield
            // distinct records. DeviceId rebuilds the name from its two parts, with the serial
            // number trimmed.
            deviceData.Id = Guid.NewGuid();
            deviceData.DeviceId = deviceData.DeviceIdMaster + "_" + deviceData.SerialNumberMaster;
            deviceData.MacAddress = myonicDeviceService.SelectedDevice.BluetoothAddress;
            // Formatted as CpNumber-HardwareVersion,FirmwareVersion.
            deviceData.FirmwareVersionMaster = myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.CpNumber.ToString() + "-" + myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.HardwareVersion.ToString() + "," + myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.FirmwareVersion.ToString();
        }

        /// <summary>
        /// Adds the device settings to device data.
        /// </summary>
        private void AddStatusErrorByte(DeviceDataModel deviceData)
        {
            // The hand checks use null-conditional access and a type pattern, so a missing hand
            // yields false for both flags.
            deviceData.IsInvalidTerminalDevice = myonicDeviceService.Driver.Prosthesis.ProstheticHand?.IsUnkownProstheticHand ?? false;
            deviceData.IsBebionicHandIncompatible = myonicDeviceService.Driver.Prosthesis.ProstheticHand is BebionicHand h && !h.IsCompatible;
            // A missing rotation unit is reported only when no rotator is attached and rotation
            // has not been deactivated in the custom information.
            deviceData.MissingRotationUnit = !myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.IsRotatorAttached && !myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.TransparentMemory.CustomInformation.RotationIsDeactivated;
            deviceData.IsElectrodesMissing = myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.IsElectrodesMissing;
            // True when the classifier has not been saved or the basic set is not completed.
            deviceData.MissingPermanentClassifier = !myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.IsClassifierSaved || !myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.BasicSet.IsCompleted;
            deviceData.IsDigitalHandAttached = myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.IsDigitalHandAttached;
            deviceData.IsBebionicHandAttached = myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.IsBebionicHandAttached;
            deviceData.IsRotatorAttached = myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.IsRotatorAttached;
            deviceData.IsOpenOpenModeActive = myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.IsOpenOpenModeActive;
            deviceData.IsStandardClassifierActive = myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.IsStandardClassifierActive;

            // Each embedded software error is keyed by its bit-flag index, with its ToString text
            // as the value. Add throws if two errors share an index.
            deviceData.InternalStatusErrorList1And2 = new Dictionary<int, string>();
            foreach (var error in myonicDeviceService.Driver.Prosthesis.MyoPlusMaster.EmbeddedSoftwareErrors)
            {
                deviceData.InternalStatusErrorList1And2.Add(error.BitFlagIndex, error.ToString());
            }
        }
        #endregion
    }
}
