// Stand-in for the prosthesis (device): the state of the master unit, hand, rotator and battery,
// and how each command the driver sends reads or changes it. What the prosthesis keeps in its own
// memory (marked [JsonProperty]) is what outlives a restart of the phone app.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using BrivaNex.Commands;
using BrivaNex.Enumerations;
using Newtonsoft.Json;

namespace Prosthesis
{
    /// <summary>
    /// Answers are [first letter of the command, error code, payload]; the test interface answers
    /// ['X', 0, error code, payload] and the alive command ['v'].
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ProsthesisState
    {
        public const int MEMORY_SIZE = 2048;
        public const int RECORDING_CAPACITY = 20;
        public const byte OK = 0;
        public const byte ERROR = 1;
        private static readonly byte[] Signature = { 0x00, 0xAA, 0x55, 0xFF, 0x00, 0x55, 0xAA, 0xFF };
        private static readonly byte[] TestInterfaceKey = { 0xAA, 0x55, 0x17, 0xD8 };

        private readonly string name;
        private byte[] dumpItems = new byte[0];
        private RecordingRun run;

        public ProsthesisState(string name)
        {
            this.name = name;
            Reset();
        }

        // Master unit
        [JsonProperty] public byte[] Memory { get; private set; }
        public string MasterVersion { get; set; } = "350,2.1.0,1.0";
        [JsonProperty] public bool IsBluetoothEnabled { get; set; }
        public bool IsMyoCuff { get; set; }
        public int NumberOfElectrodes { get; set; } = 8;
        public byte ElectrodeMask { get; set; } = 0xFF;
        public byte EmbeddedErrorMask { get; set; }
        public bool Dumping { get; private set; }

        // Terminal device and rotator
        public bool IsDigitalHandAttached { get; set; } = true;
        public string HandVersion { get; set; } = "65,1.0";
        public bool IsRotatorAttached { get; set; } = true;
        [JsonProperty] public byte[] Speeds { get; private set; }
        [JsonProperty] public bool GloveGrip { get; set; }
        [JsonProperty] public bool OpenOpenMode { get; set; }
        public byte[] Compliance { get; set; } = { 7, 20, 0, 0 };
        [JsonProperty] public byte ControlMode { get; set; }
        [JsonProperty] public byte ElbowType { get; set; }
        public byte BatteryLevel { get; set; } = 80;
        public byte CurrentMotion { get; private set; }

        /// <summary>
        /// The class the wearer's muscles form (null: relaxed): outside recordings the electrodes show
        /// it, and the classifier reports it while it is trained and not deactivated.
        /// </summary>
        public byte? Contraction { get; set; }

        // Classifier
        [JsonProperty] public Dictionary<byte, byte[]> Classes { get; private set; }
        [JsonProperty] public Dictionary<byte, byte[]> StoredClasses { get; private set; }
        [JsonProperty] public HashSet<byte> DeactivatedClasses { get; private set; }
        [JsonProperty] public bool IsStandardClassifierActive { get; set; }
        public bool IsTestInterfaceEnabled { get; private set; }
        [JsonProperty] public List<byte> MotionMapping { get; private set; }
        [JsonProperty] public byte NoiseThreshold { get; set; }
        [JsonProperty] public byte NoMoveThreshold { get; set; }
        [JsonProperty] public byte[] MajorityVoting { get; private set; }

        // Recordings and logs
        [JsonProperty] public List<StoredRecording> Recordings { get; private set; }
        [JsonProperty] public List<string> ErrorLog { get; private set; }
        [JsonProperty] public uint[] ActivityCounters { get; private set; }

        /// <summary>The tokens issued to paired phones; a factory reset keeps them.</summary>
        [JsonProperty] public List<byte[]> IssuedTokens { get; private set; } = new List<byte[]>();

        /// <summary>
        /// The state as delivered: signed memory with the name, speeds at 100 %, Bluetooth on, the
        /// hand's modes off, nothing trained or recorded.
        /// </summary>
        public void Reset()
        {
            Memory = new byte[MEMORY_SIZE];
            Signature.CopyTo(Memory, (int)TransparentMemoryStartAddress.Signature);
            var nameBytes = Encoding.UTF8.GetBytes(name ?? "");
            Array.Copy(nameBytes, 0, Memory, (int)TransparentMemoryStartAddress.ProthesisName,
                Math.Min(nameBytes.Length, (int)TransparentMemoryPartitionSize.ProsthesisName));
            Speeds = new byte[] { 32, 32 };
            IsBluetoothEnabled = true;
            GloveGrip = false;
            OpenOpenMode = false;
            ControlMode = (byte)ProsthesisControlMode.TransradialMode;
            Classes = new Dictionary<byte, byte[]>();
            StoredClasses = null;
            DeactivatedClasses = new HashSet<byte>();
            IsStandardClassifierActive = false;
            IsTestInterfaceEnabled = false;
            MotionMapping = DefaultMotionMapping();
            NoiseThreshold = 20;
            NoMoveThreshold = 10;
            MajorityVoting = new byte[] { 5, 0, 3, 0 };
            Recordings = new List<StoredRecording>();
            ErrorLog = new List<string> { "3:Electrode contact lost" };
            ActivityCounters = new uint[11];
            run = null;
        }

        /// <summary>
        /// The state as the clinician leaves it: a complete basic set (an OT recording of opening,
        /// closing and rotating in each of the six positions) and the classifier trained from it.
        /// </summary>
        public void TrainBasicSet()
        {
            var classes = new[] { ClassId.Relax, ClassId.OpenHand, ClassId.CloseHand, ClassId.PalmDown, ClassId.PalmUp }.Select(x => (byte)x).ToArray();
            for (byte position = 0; position < 6; position++)
                Recordings.Add(new StoredRecording { Id = position + 1, Position = position, HandPosition = (byte)(position < 2 ? HandPosition.Neutral : position < 4 ? HandPosition.ArmBended : HandPosition.Extended), Issuer = (byte)Issuer.OT, StoredDate = DateTimeOffset.UtcNow, Classes = classes });
            var ids = Recordings.SelectMany(x => BitConverter.GetBytes((short)x.Id)).ToArray();
            Execute("Rb", ids);
            Execute("RB", new byte[0]);
            // The app lists the ids it trained with in the transparent memory (count, then ids).
            BitConverter.GetBytes((short)Recordings.Count).Concat(ids).ToArray()
                .CopyTo(Memory, (int)TransparentMemoryStartAddress.RecentlyUsedRecordingIds);
        }

        /// <summary>
        /// Answers one command; null when the command gets no answer.
        /// </summary>
        public byte[] Execute(string commandType, byte[] parameter)
        {
            var type = (byte)commandType[0];
            switch (commandType)
            {
                case "v":
                    return new[] { type };
                case "X":
                    return new[] { type, (byte)0, TestInterface(parameter) };
                case "!reset":
                    Reset();
                    return Answer(type, OK);
            }

            switch (type)
            {
                case (byte)'d':
                    return Answer(type, Dump(commandType, parameter));
                case (byte)'t':
                    return TransparentMemory(type, commandType, parameter);
                case (byte)'P':
                    return Terminal(type, commandType, parameter);
                case (byte)'R':
                    return Classifier(type, commandType, parameter);
                case (byte)'L':
                    return Log(type, commandType, parameter);
                case (byte)'M':
                case (byte)'E':
                case (byte)'B':
                    return Master(type, commandType, parameter);
                case (byte)'S':
                    return Recording(type, commandType, parameter);
            }

            return Answer(type, ERROR);
        }

        /// <summary>
        /// One dump frame with the items "di" asked for, one byte each.
        /// </summary>
        public byte[] CreateDump()
        {
            if (!Dumping || dumpItems.Length == 0)
            {
                return null;
            }

            var state = run?.GetState();
            var recording = state != null && state.RemainingPreparation == 0 && !state.Finished;
            var formedClass = recording ? run.Classes[state.ClassIndex] : Contraction;
            var recognisedClass = recording || Contraction.HasValue && Classes.ContainsKey(Contraction.Value) && !DeactivatedClasses.Contains(Contraction.Value) ? formedClass : null;
            var dump = new List<byte> { (byte)MyonicCommandType.Dump };
            foreach (var item in dumpItems.Select(x => (DumpItemId)x))
            {
                switch (item)
                {
                    case var mav when mav >= DumpItemId.TinyMav0 && mav <= DumpItemId.TinyMav7:
                        var electrode = mav - DumpItemId.TinyMav0;
                        dump.Add(formedClass.HasValue ? Pattern(formedClass.Value, electrode) : (byte)(ElectrodeMask >> electrode & 1));
                        break;
                    case DumpItemId.ActClass:
                        dump.Add(recognisedClass ?? (byte)(Classes.Count > 0 ? ClassId.Relax : ClassId.Unknown));
                        break;
                    case DumpItemId.ActProp:
                        dump.Add((byte)(recognisedClass.HasValue ? 100 : 0));
                        break;
                    case DumpItemId.PrepTime:
                        dump.Add((byte)(state?.RemainingPreparation ?? 0));
                        break;
                    case DumpItemId.RecTime:
                        dump.Add((byte)(state?.RemainingRecording ?? 0));
                        break;
                    case DumpItemId.RemClasses:
                        dump.Add((byte)(state?.RemainingClasses ?? 0));
                        break;
                    case DumpItemId.ActiveInputs:
                        dump.Add(ElectrodeMask);
                        break;
                    case DumpItemId.InternalStatusErrorByte1:
                        dump.Add(EmbeddedErrorMask);
                        break;
                    default:
                        dump.Add(0);
                        break;
                }
            }

            return dump.ToArray();
        }

        private static byte[] Answer(byte type, byte errorCode, IEnumerable<byte> payload = null)
        {
            return new[] { type, errorCode }.Concat(payload ?? new byte[0]).ToArray();
        }

        private byte Dump(string commandType, byte[] parameter)
        {
            switch (commandType)
            {
                case "di":
                    // the item list ends with 0xFF; dumping starts with it
                    dumpItems = parameter.TakeWhile(x => x != 0xFF).ToArray();
                    Dumping = true;
                    return OK;
                case "dd":
                    Dumping = true;
                    return OK;
                case "de":
                    Dumping = false;
                    return OK;
            }

            return ERROR;
        }

        private byte TestInterface(byte[] parameter)
        {
            switch (parameter.FirstOrDefault())
            {
                case 1:
                    IsTestInterfaceEnabled = parameter.Skip(1).SequenceEqual(TestInterfaceKey);
                    return IsTestInterfaceEnabled ? OK : ERROR;
                case 2:
                    IsTestInterfaceEnabled = false;
                    return OK;
                case 100:
                    return IsTestInterfaceEnabled ? OK : ERROR;
            }

            return ERROR;
        }

        private byte[] TransparentMemory(byte type, string commandType, byte[] parameter)
        {
            var address = parameter.Length >= 2 ? parameter[0] | parameter[1] << 8 : -1;
            switch (commandType)
            {
                case "ts":
                    return Answer(type, OK, BitConverter.GetBytes((short)MEMORY_SIZE));
                case "tm" when parameter.Length == 3 && address + parameter[2] <= MEMORY_SIZE:
                    return Answer(type, OK, Memory.Skip(address).Take(parameter[2]));
                case "tM" when address >= 0 && address + parameter.Length - 2 <= MEMORY_SIZE:
                    Array.Copy(parameter, 2, Memory, address, parameter.Length - 2);
                    return Answer(type, OK);
                case "tf" when parameter.Length >= 4:
                    var end = parameter[2] | parameter[3] << 8;
                    if (end >= MEMORY_SIZE || end < address)
                        return Answer(type, ERROR);
                    Array.Clear(Memory, address, end - address + 1);
                    return Answer(type, OK);
            }

            return Answer(type, ERROR);
        }

        private byte[] Terminal(byte type, string commandType, byte[] parameter)
        {
            switch (commandType)
            {
                case "Pv" when IsDigitalHandAttached:
                    return Answer(type, OK, Encoding.ASCII.GetBytes(HandVersion));
                case "Pm":
                    return Answer(type, OK, new[] { ControlMode });
                case "PM" when parameter.Length == 1:
                    ControlMode = parameter[0];
                    return Answer(type, OK);
                case "Pd":
                    return Answer(type, OK, new[] { ElbowType });
                case "PD" when parameter.Length == 1:
                    ElbowType = parameter[0];
                    return Answer(type, OK);
                case "PT":
                    // pairs the demo hand within the given time
                    IsDigitalHandAttached = true;
                    return Answer(type, OK);
                case "Pr" when parameter.Length == 1 && parameter[0] < 2:
                    return Answer(type, OK, new[] { Speeds[parameter[0]] });
                case "PR" when parameter.Length == 2 && parameter[0] < 2 && parameter[1] <= 128:
                    Speeds[parameter[0]] = parameter[1];
                    return Answer(type, OK);
                case "Pg":
                    return Answer(type, OK, new[] { (byte)(GloveGrip ? 1 : 0) });
                case "PG" when parameter.Length == 1:
                    GloveGrip = parameter[0] != 0;
                    return Answer(type, OK);
                case "Px":
                    return Answer(type, OK, new[] { (byte)(OpenOpenMode ? 1 : 0) });
                case "PX" when parameter.Length == 1:
                    OpenOpenMode = parameter[0] != 0;
                    return Answer(type, OK);
                case "P?":
                    return Answer(type, OK, Compliance);
                case "PC" when parameter.Length == 3:
                    CurrentMotion = parameter[0];
                    if (CurrentMotion > 0 && CurrentMotion <= ActivityCounters.Length)
                        ActivityCounters[CurrentMotion - 1]++;
                    return Answer(type, OK);
                case "PA":
                    return Answer(type, OK, MotionMapping.SelectMany((motion, code) => new[] { (byte)code, motion }));
                case "Pa" when parameter.Length == 1:
                    MotionMapping = DefaultMotionMapping();
                    return Answer(type, OK);
                case "Pa" when parameter.Length % 2 == 1:
                    for (var i = 1; i < parameter.Length; i += 2)
                    {
                        if (parameter[i] < MotionMapping.Count)
                            MotionMapping[parameter[i]] = parameter[i + 1];
                    }
                    return Answer(type, OK);
            }

            return Answer(type, ERROR);
        }

        private byte[] Classifier(byte type, string commandType, byte[] parameter)
        {
            switch (commandType)
            {
                case "Rb":
                    var ids = Enumerable.Range(0, parameter.Length / 2).Select(i => (int)BitConverter.ToInt16(parameter, i * 2)).ToList();
                    var used = Recordings.Where(x => ids.Contains(x.Id)).ToList();
                    if (used.Count == 0 || used.Count != ids.Distinct().Count())
                        return Answer(type, ERROR);
                    Classes = new[] { (byte)ClassId.Relax }.Concat(used.SelectMany(x => x.Classes)).Distinct()
                        .ToDictionary(x => x, x => Template(x, used.Where(r => r.Classes.Contains(x) || x == (byte)ClassId.Relax)));
                    DeactivatedClasses.Clear();
                    IsStandardClassifierActive = false;
                    return Answer(type, OK);
                case "RB" when Classes.Count > 0:
                    StoredClasses = new Dictionary<byte, byte[]>(Classes);
                    return Answer(type, OK);
                case "RS" when StoredClasses != null:
                    Classes = new Dictionary<byte, byte[]>(StoredClasses);
                    DeactivatedClasses.Clear();
                    IsStandardClassifierActive = false;
                    return Answer(type, OK);
                case "RD":
                    Classes = new[] { ClassId.Relax, ClassId.OpenHand, ClassId.CloseHand }
                        .ToDictionary(x => (byte)x, x => Template((byte)x, new StoredRecording[0]));
                    DeactivatedClasses.Clear();
                    IsStandardClassifierActive = true;
                    return Answer(type, OK);
                case "Rf":
                    return Answer(type, OK, Classes.Keys);
                case "Re":
                    return Answer(type, OK, DeactivatedClasses);
                case "Rg" when parameter.Length == 2 && Classes.ContainsKey(parameter[1]):
                    if (parameter[0] == 0)
                        DeactivatedClasses.Add(parameter[1]);
                    else
                        DeactivatedClasses.Remove(parameter[1]);
                    return Answer(type, OK);
                case "Ra" when parameter.Length == 1 && Classes.ContainsKey(parameter[0]):
                    return Answer(type, OK, Classes[parameter[0]]);
                case "Rh":
                    return Answer(type, OK, MajorityVoting);
                case "RH" when parameter.Length == 4:
                    MajorityVoting = parameter.ToArray();
                    return Answer(type, OK);
                case "RV":
                    return Answer(type, OK, new[] { NoiseThreshold });
                case "Rv" when parameter.Length == 1:
                    NoiseThreshold = parameter[0];
                    return Answer(type, OK);
                case "Rm":
                    return Answer(type, OK, new[] { NoMoveThreshold });
                case "RM" when parameter.Length == 1:
                    NoMoveThreshold = parameter[0];
                    return Answer(type, OK);
                case "RQ" when parameter.Length == 3:
                    var recording = Recordings.FirstOrDefault(x => x.Id == BitConverter.ToInt16(parameter, 0));
                    if (recording == null)
                        return Answer(type, ERROR);
                    return Answer(type, OK, UsedClasses(recording, parameter[2] == 1));
                case "Rq" when parameter.Length == 1 && Classes.ContainsKey(parameter[0]):
                    return Answer(type, OK, Decisions(parameter[0]));
            }

            return Answer(type, ERROR);
        }

        private byte[] Log(byte type, string commandType, byte[] parameter)
        {
            var logFile = parameter.FirstOrDefault();
            var entries = logFile == (byte)LogFileType.ErrorLog ? ErrorLog.Count : 1;
            switch (commandType)
            {
                case "La" when logFile <= (byte)LogFileType.ActivityLog:
                    return Answer(type, OK, new[] { (byte)entries });
                case "Lm" when parameter.Length == 2 && logFile <= (byte)LogFileType.ActivityLog && parameter[1] < entries:
                    var entry = logFile == (byte)LogFileType.ErrorLog
                        ? Encoding.UTF8.GetBytes(ErrorLog[parameter[1]])
                        : ActivityCounters.SelectMany(BitConverter.GetBytes);
                    return Answer(type, OK, new[] { parameter[1] }.Concat(entry));
                case "LC" when logFile == (byte)LogFileType.ErrorLog:
                    ErrorLog.Clear();
                    return Answer(type, OK);
                case "LC" when logFile == (byte)LogFileType.ActivityLog:
                    ActivityCounters = new uint[ActivityCounters.Length];
                    return Answer(type, OK);
            }

            return Answer(type, ERROR);
        }

        private byte[] Master(byte type, string commandType, byte[] parameter)
        {
            switch (commandType)
            {
                case MasterCommandTypes.ReadVersion:
                    return Answer(type, OK, Encoding.ASCII.GetBytes(MasterVersion));
                case MasterCommandTypes.ReadStatus:
                    var flags = (IsDigitalHandAttached ? 0x01 : 0) | (IsRotatorAttached ? 0x02 : 0)
                              | (IsStandardClassifierActive ? 0x04 : 0) | (StoredClasses != null ? 0x08 : 0)
                              | (IsBluetoothEnabled ? 0x10 : 0) | (IsMyoCuff ? 0x20 : 0)
                              | (CountBits(ElectrodeMask) < NumberOfElectrodes ? 0x40 : 0);
                    return Answer(type, OK, new[] { (byte)flags, (byte)NumberOfElectrodes });
                case MasterCommandTypes.WriteBluetoothMode when parameter.Length == 1:
                    IsBluetoothEnabled = parameter[0] != 0;
                    return Answer(type, OK);
                case MasterCommandTypes.ReadEmbeddedSoftwareErrors:
                    return Answer(type, OK, new byte[] { EmbeddedErrorMask, 0, 0, 0, 0, 0 });
                case MasterCommandTypes.ReadBatteryLevel:
                    return Answer(type, OK, new[] { BatteryLevel });
            }

            return Answer(type, ERROR);
        }

        private byte[] Recording(byte type, string commandType, byte[] parameter)
        {
            switch (commandType)
            {
                case MasterCommandTypes.ListRecordings:
                    return Answer(type, OK, new[] { (byte)(RECORDING_CAPACITY - Recordings.Count) }
                        .Concat(Recordings.SelectMany(x => x.ToBytes())));
                case MasterCommandTypes.StartRecording when parameter.Length > 5 && run == null:
                    run = new RecordingRun(parameter);
                    return Answer(type, OK);
                case MasterCommandTypes.PauseRecording when parameter.Length == 1 && run != null:
                    run.Pause(parameter[0] == (byte)PauseState.Pause);
                    return Answer(type, OK);
                case MasterCommandTypes.CancelRecording when run != null:
                    run = null;
                    return Answer(type, OK);
                case MasterCommandTypes.StoreRecording when run != null && run.GetState().Finished && Recordings.Count < RECORDING_CAPACITY:
                    var stored = run.Store(Recordings.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1);
                    Recordings.Add(stored);
                    run = null;
                    return Answer(type, OK, BitConverter.GetBytes((short)stored.Id));
                case MasterCommandTypes.DeleteRecordings:
                    var ids = Enumerable.Range(0, parameter.Length / 2).Select(i => (int)BitConverter.ToInt16(parameter, i * 2)).ToList();
                    if (ids.Count == 0 || ids.Any(id => Recordings.All(x => x.Id != id)))
                        return Answer(type, ERROR);
                    Recordings.RemoveAll(x => ids.Contains(x.Id));
                    return Answer(type, OK);
                case MasterCommandTypes.DeleteAllUserRecordings:
                    Recordings.RemoveAll(x => x.Issuer == (byte)Issuer.User);
                    return Answer(type, OK);
            }

            return Answer(type, ERROR);
        }

        // Electrode pattern of a class: each class drives its own electrodes.
        private static byte Pattern(byte classId, int electrode)
        {
            return classId == (byte)ClassId.Relax ? (byte)8 : (byte)(20 + (classId * 53 + electrode * 97) % 200);
        }

        // Mean electrode values of a class over the recordings, on the 0..255 scale.
        private static byte[] Template(byte classId, IEnumerable<StoredRecording> recordings)
        {
            var offset = recordings.Select(x => x.Id % 7).DefaultIfEmpty(0).Average();
            return Enumerable.Range(0, 8).Select(i => (byte)Math.Min(255, Pattern(classId, i) + offset)).ToArray();
        }

        private byte[] UsedClasses(StoredRecording recording, bool considerAll)
        {
            return Classes.Keys.Where(x => considerAll || recording.Classes.Contains(x)).ToArray();
        }

        // One decision count per used class: the classifier mostly decides for the class itself,
        // less the closer another class's template lies.
        private byte[] Decisions(byte classId)
        {
            var own = Classes[classId];
            return Classes.Keys.SelectMany(other =>
            {
                var distance = own.Zip(Classes[other], (a, b) => Math.Abs(a - b)).Sum();
                var count = other == classId ? 100 : Math.Max(0, 20 - distance / 20);
                return BitConverter.GetBytes((short)count);
            }).ToArray();
        }

        private static List<byte> DefaultMotionMapping()
        {
            return new List<MotionId>
            {
                MotionId.NoMovement, MotionId.NoMovement, MotionId.OpenHand, MotionId.TripodGrip, MotionId.PowerGrip,
                MotionId.ActiveIndex, MotionId.PrecisionOpen, MotionId.PrecisionClose, MotionId.RotateRight, MotionId.RotateLeft
            }.Select(x => (byte)x).ToList();
        }

        private static int CountBits(byte value)
        {
            return Enumerable.Range(0, 8).Count(i => (value >> i & 1) != 0);
        }

        public class StoredRecording
        {
            public int Id { get; set; }
            public byte Position { get; set; }
            public byte HandPosition { get; set; }
            public byte Issuer { get; set; }
            public DateTimeOffset StoredDate { get; set; }
            public byte[] Classes { get; set; }

            public IEnumerable<byte> ToBytes()
            {
                return BitConverter.GetBytes((short)Id)
                    .Concat(new[] { Position, HandPosition, Issuer })
                    .Concat(BitConverter.GetBytes((uint)StoredDate.ToUnixTimeSeconds()))
                    .Concat(new[] { (byte)Classes.Length })
                    .Concat(Classes);
            }
        }

        /// <summary>
        /// A running recording: per class a preparation time then a recording time (100 ms units),
        /// measured on a stopwatch that pausing stops.
        /// </summary>
        private class RecordingRun
        {
            private readonly byte preparation;
            private readonly byte recording;
            private readonly byte handPosition;
            private readonly byte position;
            private readonly byte issuer;
            private readonly Stopwatch stopwatch = Stopwatch.StartNew();

            public RecordingRun(byte[] parameter)
            {
                preparation = parameter[0];
                recording = parameter[1];
                handPosition = parameter[2];
                position = parameter[3];
                issuer = parameter[4];
                Classes = parameter.Skip(5).ToArray();
            }

            public byte[] Classes { get; }

            public void Pause(bool pause)
            {
                if (pause)
                    stopwatch.Stop();
                else
                    stopwatch.Start();
            }

            public RunState GetState()
            {
                var span = preparation + recording;
                var elapsed = (int)(stopwatch.ElapsedMilliseconds / 100);
                var classIndex = span == 0 ? Classes.Length : elapsed / span;
                if (classIndex >= Classes.Length)
                    return new RunState { Finished = true, ClassIndex = Classes.Length };
                var time = elapsed % span;
                return new RunState
                {
                    ClassIndex = classIndex,
                    RemainingClasses = Classes.Length - classIndex,
                    RemainingPreparation = Math.Max(0, preparation - time),
                    RemainingRecording = time < preparation ? recording : recording - (time - preparation)
                };
            }

            public StoredRecording Store(int id)
            {
                return new StoredRecording
                {
                    Id = id, Position = position, HandPosition = handPosition, Issuer = issuer,
                    StoredDate = DateTimeOffset.UtcNow, Classes = Classes
                };
            }
        }

        public class RunState
        {
            public bool Finished { get; set; }
            public int ClassIndex { get; set; }
            public int RemainingClasses { get; set; }
            public int RemainingPreparation { get; set; }
            public int RemainingRecording { get; set; }
        }
    }
}
