using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace WelmeVel.Api.DeviceDataModels
{
    public class DeviceDataModel
    {
        /// <summary>
        /// A unique identifier, the client has to generate for this dataset.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }

        /// <summary>
        /// The userId of the user to whom the dataset belongs.
        /// </summary>
        [JsonProperty(PropertyName = "userId")]
        public string UserId { get; set; }

        /// <summary>
        /// A device ID, the client has to generate for the mobile device to which the dataset belongs.
        /// </summary>
        [JsonProperty(PropertyName = "deviceId")]
        public string DeviceId { get; set; }

        /// <summary>
        /// ID of the myoelectric master (01,02,03,84 SMH Select, 91 Myo Plus, Co-PilOt).
        /// </summary>
        [JsonProperty(PropertyName = "deviceIdMaster")]
        public string DeviceIdMaster { get; set; }

        /// <summary>
        /// Serial number of the device.
        /// </summary>
        [JsonProperty(PropertyName = "serialNumberMaster")]
        public string SerialNumberMaster { get; set; }

        /// <summary>
        /// UTC timestamp of the datafile upload.
        /// </summary>
        [JsonProperty(PropertyName = "uploadDate")]
        public DateTime UploadDate { get; set; }

        /// <summary>
        /// UTC timestamp of the dataset creation.
        /// </summary>
        [JsonProperty(PropertyName = "creationDate")]
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// MacAddress of the device (without colons).
        /// </summary>
        [JsonProperty(PropertyName = "macAddress")]
        public string MacAddress { get; set; }

        /// <summary>
        /// Firmware version of the device.
        /// </summary>
        [JsonProperty(PropertyName = "firmwareVersionMaster")]
        public string FirmwareVersionMaster { get; set; }

        /// <summary>
        /// UTC timestamp, when device has been last accessed.
        /// </summary>
        [JsonProperty(PropertyName = "lastAccessDateTime")]
        public DateTime LastAccessDateTime { get; set; }

        /// <summary>
        /// Name of the OTs Active Directory Account or their UPN to log access on device.
        /// </summary>
        [JsonProperty(PropertyName = "lastAccessOTName")]
        public string LastAccessOTName { get; set; }

        /// <summary>
        /// App name of the Myonic in Play/App store.
        /// </summary>
        [JsonProperty(PropertyName = "appName")]
        public string AppName { get; set; }

        /// <summary>
        /// App version of the app.
        /// </summary>
        [JsonProperty(PropertyName = "appVersion")]
        public string AppVersion { get; set; }

        /// <summary>
        /// The basicSetRecordings object, see name attribute 'Basic Set'.
        /// Object containing multiple myoelectric patterns with each pattern (recording).
        /// </summary>
        [JsonProperty(PropertyName = "basicSetRecordings")]
        public List<RecordingData> BasicSetRecordings { get; set; }

        /// <summary>
        /// The userSetRecordings object, see name attribute 'User Set'.
        /// Object containing multiple myoelectric patterns with each pattern (recording).
        /// </summary>
        [JsonProperty(PropertyName = "userSetRecordings")]
        public List<RecordingData> UserSetRecordings { get; set; }

        /// <summary>
        /// Name of prosthesis, e.g. "MyoPlus 20 System".
        /// </summary>
        [JsonProperty(PropertyName = "prosthesisName")]
        public string ProsthesisName { get; set; }

        /// <summary>
        /// Describes the attached hand.
        /// </summary>
        [JsonProperty(PropertyName = "prostheticHand")]
        public string ProstheticHand { get; set; }

        /// <summary>
        /// Firmware version of the hand attached.
        /// </summary>
        [JsonProperty(PropertyName = "firmwareVersionHand")]
        public string FirmwareVersionHand { get; set; }

        /// <summary>
        /// Electrodes configured on NIC2.
        /// </summary>
        [JsonProperty(PropertyName = "activeElectrodes")]
        public int ActiveElectrodes { get; set; }

        /// <summary>
        /// Battery level of the connected master controller.
        /// </summary>
        [JsonProperty(PropertyName = "batteryLevel")]
        public int BatteryLevel { get; set; }

        /// <summary>
        /// Amputation side.
        /// </summary>
        [JsonProperty(PropertyName = "amputationSide")]
        public string AmputationSide { get; set; }

        /// <summary>
        /// Amputation level.
        /// </summary>
        [JsonProperty(PropertyName = "amputationLevel")]
        public string AmputationLevel { get; set; }

        /// <summary>
        /// Type of classifier installed. Those are "standard", "dedicated" or "corrective".
        /// </summary>
        [JsonProperty(PropertyName = "classifierType")]
        public string ClassifierType { get; set; }

        /// <summary>
        /// Information, if data is transferred correctly.
        /// An "electrode missing" information indicates an amputation different than expected in setup.
        /// </summary>
        [JsonProperty(PropertyName = "isElectrodesMissing")]
        public bool IsElectrodesMissing { get; set; }

        /// <summary>
        /// The MyoPlus classifier, that has been loaded permanently to the terminal device, is not installed.
        /// </summary>
        [JsonProperty(PropertyName = "missingPermanentClassifier")]
        public bool MissingPermanentClassifier { get; set; }

        /// <summary>
        /// Info, if hand is attached to Prosthetic Hand Unit(PHU).
        /// </summary>
        [JsonProperty(PropertyName = "isHandAttached")]
        public bool IsDigitalHandAttached { get; set; }

        /// <summary>
        /// Info, if hand is bebionic hand attached to Prosthetic Hand Unit(PHU).
        /// </summary>
        [JsonProperty(PropertyName = "isBebionicHandAttached")]
        public bool IsBebionicHandAttached { get; set; }

        /// <summary>
        /// Info, if rotator is attached to Prosthetic Hand Unit(PHU).
        /// </summary>
        [JsonProperty(PropertyName = "isRotatorAttached")]
        public bool IsRotatorAttached { get; set; }

        /// <summary>
        /// Indicating whether open-open mode is activated.
        /// </summary>
        [JsonProperty(PropertyName = "isOpenOpenModeActive")]
        public bool IsOpenOpenModeActive { get; set; }

        /// <summary>
        /// Info, if  the original classifier is loaded.
        /// </summary>
        [JsonProperty(PropertyName = "isStandardClassifierActive")]
        public bool IsStandardClassifierActive { get; set; }

        /// <summary>
        /// Lists internal status errors of master controller and hand.
        /// </summary>
        [JsonProperty(PropertyName = "internalStatusErrorList1")]
        public Dictionary<int, string> InternalStatusErrorList1And2 { get; set; }

        /// <summary>
        /// Information whether terminal device is applicable according to parameter set.
        /// </summary>
        [JsonProperty(PropertyName = "isInvalidTerminalDevice")]
        public bool IsInvalidTerminalDevice { get; set; }

        /// <summary>
        /// Indicates whether hand setting are incompatible.
        /// </summary>
        [JsonProperty(PropertyName = "isBebionicHandIncompatible")]
        public bool IsBebionicHandIncompatible { get; set; }

        /// <summary>
        /// TRUE in case of missing rotation Unit.
        /// </summary>
        [JsonProperty(PropertyName = "missingRotationUnit")]
        public bool MissingRotationUnit { get; set; }

        /// <summary>
        /// Counter how often a feature has been used. Declaration of features in terminal descriptor.
        /// </summary>
        [JsonProperty(PropertyName = "activityCounter")]
        public Dictionary<string, uint> ActivityCounter { get; set; }

        /// <summary>
        /// Error log stored in master device.
        /// </summary>
        [JsonProperty(PropertyName = "errorLog")]
        public List<ErrorData> ErrorLog { get; set; }

        /// <summary>
        /// Device speed setting of hand.
        /// </summary>
        [JsonProperty(PropertyName = "gripperSpeed")]
        public int GripperSpeed { get; set; }

        /// <summary>
        /// Device speed setting of rotator.
        /// </summary>
        [JsonProperty(PropertyName = "rotatorSpeed")]
        public int RotatorSpeed { get; set; }

        /// <summary>
        /// Major Vote setting.
        /// </summary>
        [JsonProperty(PropertyName = "majorityVote")]
        public int MajorityVote { get; set; }

        /// <summary>
        /// Noise recognition limit.
        /// </summary>
        [JsonProperty(PropertyName = "noiseRecognitionLimit")]
        public int NoiseRecognitionLimit { get; set; }

        /// <summary>
        /// Minimum contraction setting.
        /// </summary>
        [JsonProperty(PropertyName = "minContraction")]
        public int MinContraction { get; set; }

        /// <summary>
        /// Control Of Bebionic Hand parameter value.
        /// </summary>
        [JsonProperty(PropertyName = "controlOfBebionicHand")]
        public string ControlOfBebionicHand { get; set; }

        /// <summary>
        /// GloveMode parameter value.
        /// </summary>
        [JsonProperty(PropertyName = "gloveMode")]
        public bool GloveMode { get; set; }

        /// <summary>
        /// Contains all Overlays.
        /// </summary>
        [JsonProperty(PropertyName = "overlays")]
        public Dictionary<string, float[]> Overlays { get; set; }

        /// <summary>
        /// The overall quality values for the dataset.
        /// </summary>
        [JsonProperty(PropertyName = "movementQuality")]
        public Dictionary<string, double> MovementQuality { get; set; }

        public override string ToString()
        {
            return $"{Id}, {CreationDate}, {DeviceId}";
        }
    }
}
