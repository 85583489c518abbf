/*
 * Keeps a host-side copy of the device classifier's settings and changes them through request and
 * response commands sent over the shared driver. InitializeAsync fills the cached state in a fixed
 * order: trained classes and their templates, the motion mapping, the three thresholds, and
 * finally ClassifierType. BuildClassifierAsync trains from recordings and writes the chosen
 * recording ids to one of two transparent-memory lists. CalculateMovementQualityAsync later reads
 * whichever list matches ClassifierType, gets a confusion matrix per recording, sums them and
 * derives a per-class percentage. The read and write methods update their cached properties after
 * the matching command succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Castle.Core.Internal;
using BrivaNex.Commands;
using BrivaNex.Enumerations;
using BrivaNex.Recordings;
using BrivaNex.TaskHandling;

namespace BrivaNex.Classifier
{
    public class Classifier
    {
        /// <summary>
        /// Shared connection used for every command; it also gives access to the prosthesis
        /// master's transparent memory and test interface.
        /// </summary>
        private readonly BrivaNex driver;
        /// <summary>
        /// Trained classes read from the device, with Enabled already cleared for deactivated ids;
        /// Relax and zero ids are filtered out when the list is read.
        /// </summary>
        public IReadOnlyCollection<ClassifierClass> ClassifierClasses { get; set; } = new List<ClassifierClass>();
        public ClassifierType ClassifierType { get; set; }
        /// <summary>
        /// Element-wise sum of the per-recording matrices from the last successful
        /// CalculateMovementQualityAsync; ConfusionMatrix.ToStringArray reads it through the
        /// driver.
        /// </summary>
        public ConfusionMatrix ConfusionMatrix { get; set; }
        /// <summary>
        /// Per-class percentage of decisions that fell on the class itself, rebuilt by
        /// CalculateMovementQualityAsync and handed out as its payload by reference, not as a copy.
        /// </summary>
        public Dictionary<ClassId, double> MovementQuality { get; set; } = new Dictionary<ClassId, double>();
        /// <summary>
        /// Together with PoolSizeForMajorityVoting, mirrors bytes 2 and 0 of the four-byte
        /// majority-voting payload.
        /// </summary>
        public byte MinimumOccurencesForMajorityVoting { get; private set; }
        public ClassificationMotionMapping MotionMapping { get; set; }
        /// <summary>
        /// Holds 0 to 127 when read from the device because the top bit is masked off, but
        /// WriteNoiseRecognitionThresholdAsync caches whatever int it was given.
        /// </summary>
        public int NoiseRecognitionThreshold { get; private set; }
        public byte NoMoveDecisionThreshold { get; private set; }
        public byte PoolSizeForMajorityVoting { get; private set; }

        public Classifier(BrivaNex driver)
        {
            this.driver = driver;

            MotionMapping = new ClassificationMotionMapping(driver);
        }

        /// <summary>
        /// Sends the ids of all recordings with the Rb command, then records which recordings were
        /// used. isStoredClassifier chooses between the recently-used list with the test interface
        /// disabled and the test-classifier list with it enabled. The returned result is that
        /// memory write's, and the result of the test-interface call is ignored.
        /// </summary>
        public async Task<TaskHandling.TaskResult> BuildClassifierAsync(
            IEnumerable<Recordings.Recording> recordings,
            bool isStoredClassifier = false)
        {
            // Materialized once because the sequence is walked twice, for the parameter bytes and
            // for the stored id list.
            var recordingsList = recordings.ToList();

            // Each id is cut to 16 bits and laid out in the platform's byte order by BitConverter,
            // so on a little-endian host ids 5 and 300 become 05 00 2C 01.
            var parameter = recordingsList.SelectMany(x => BitConverter.GetBytes((short)x.Id)).ToArray();

            var result = await driver.SendCommandAsync<IxravanCommand>(
                new IxravanCommand { CommandType = "Rb", Parameter = parameter },
                6000);

            if (result.ResultType == SendCommandResultType.Success)
            {
                if (isStoredClassifier)
                {
                    ClassifierType = ClassifierType.StoredClassifier;
                    // Ids are stored oldest first by StoredDate; this is the list
                    // CalculateMovementQualityAsync uses whenever ClassifierType is not
                    // TestClassifier.
                    driver.Prosthesis.MyoPlusMaster.TransparentMemory.RecentlyUsedRecordingIds.UsedRecordingIds =
                        recordingsList.OrderBy(x => x.StoredDate).Select(x => x.Id).ToList();

                    var storeRecentlyUsedClassifierIdsResult = await driver.Prosthesis.MyoPlusMaster.TransparentMemory
                        .RecentlyUsedRecordingIds.WriteAsync(6000);

                    await driver.Prosthesis.MyoPlusMaster.TestInterface.DisableAsync();
                    return storeRecentlyUsedClassifierIdsResult;
                }
                

                ClassifierType = ClassifierType.TestClassifier;
                // Test classifiers keep their ids in a separate list, which
                // CalculateMovementQualityAsync picks when ClassifierType is TestClassifier.
                driver.Prosthesis.MyoPlusMaster.TransparentMemory.UsedRecordingIdsForTestClassifier.UsedRecordingIds =
                    recordingsList.OrderBy(x => x.StoredDate).Select(x => x.Id).ToList();

                var result2 = await driver.Prosthesis.MyoPlusMaster.TransparentMemory.UsedRecordingIdsForTestClassifier.WriteAsync(6000);
                await driver.Prosthesis.MyoPlusMaster.TestInterface.EnableAsync();

                return result2;

                
            }

            // Reached only when the build command itself failed; ClassifierType and both stored
            // lists keep their previous values.
            return TaskHandling.TaskResult.FromSendCommandResult(result);
        }

        /// <summary>
        /// Picks the recording list that matches ClassifierType, gets a confusion matrix from the
        /// device for each recording, reads its decision rows, sums all matrices into one, and
        /// turns each class's diagonal share of its row into a percentage. An empty list or the
        /// first failure at any step returns Failed and leaves ConfusionMatrix and MovementQuality
        /// untouched.
        /// </summary>
        public async Task<TaskHandling.TaskResult<Dictionary<ClassId, double>>> CalculateMovementQualityAsync()
        {
            var confusionMatrices = new List<ConfusionMatrix>();

            // Defaults to the stored-classifier list, so both StoredClassifier and Undefined use
            // it.
            var recordingIds = driver.Prosthesis.MyoPlusMaster.TransparentMemory.RecentlyUsedRecordingIds
                .UsedRecordingIds;


            if (ClassifierType == ClassifierType.TestClassifier)
            {
                recordingIds = driver.Prosthesis.MyoPlusMaster.TransparentMemory.UsedRecordingIdsForTestClassifier
                    .UsedRecordingIds;
            }

            // The non-empty check also guarantees that confusionMatrices[0] exists below, because
            // every recording either adds a matrix or returns early.
            if (recordingIds.Count > 0)
            {
                // Calculate the classier's answers for each recording.
                foreach (var recordingId in recordingIds)
                {
                    var confusionMatrixResult =
                        await CalculateConfusionMatrixForRecordingIdAsync(recordingId, true);

                    if (confusionMatrixResult.ResultType == TaskHandling.TaskResultType.Success)
                    {
                        var confusionMatrix = confusionMatrixResult.Payload;

                        // Fills the matrix's rows with one Rq request per used classification id.
                        var readDecisionResult = await confusionMatrix.ReadDecisionsAsync();

                        if (readDecisionResult.ResultType == TaskHandling.TaskResultType.Success)
                        {
                            confusionMatrices.Add(confusionMatrix);
                        }
                        else
                        {
                            return new TaskHandling.TaskResult<Dictionary<ClassId, double>>
                            {
                                ResultType = TaskHandling.TaskResultType.Failed
                            };
                        }
                    }
                    else
                    {
                        return new TaskHandling.TaskResult<Dictionary<ClassId, double>>
                        {
                            ResultType = TaskHandling.TaskResultType.Failed
                        };
                    }
                }

                // sum up confusion-matrices into one (auxConfusionMatrix)
                var auxConfusionMatrix = confusionMatrices[0];

                // The first matrix is reused as the accumulator and changed in place. Every key in
                // a later matrix must already be in it, or the lookup throws. Zip stops at the
                // shorter row, and the short cast wraps sums above 32767. For example, rows [3,1]
                // and [4,0] give [7,1].
                for (var i = 1; i < confusionMatrices.Count; i++)
                {
                    foreach (var aAuxDecisionVaue in confusionMatrices[i].DecisionValuesDictionary)
                    {
                        auxConfusionMatrix.DecisionValuesDictionary[aAuxDecisionVaue.Key] =
                            auxConfusionMatrix.DecisionValuesDictionary[aAuxDecisionVaue.Key]
                                .Zip(aAuxDecisionVaue.Value, (x, y) => (short)(x + y)).ToList();
                    }
                }

                // Published only after every recording has succeeded.
                ConfusionMatrix = auxConfusionMatrix;

                MovementQuality.Clear();

                // calculate decoder-quality for each movement class
                for (var i = 0; i < ConfusionMatrix.UsedClassificationIds.Count; i++)
                {
                    // Position i in the first matrix's UsedClassificationIds is taken as the
                    // column of correct decisions in that class's row, so rate is the diagonal
                    // share. Row [8,1,1] at i = 0 gives 8 / 10, stored as 80. A row summing to
                    // zero divides 0 by 0.0 and gives NaN.
                    var classId = (ClassId)ConfusionMatrix.UsedClassificationIds[i];
                    var decisions = auxConfusionMatrix.DecisionValuesDictionary[(byte)classId];

                    double sum = decisions.Sum(x => x);
                    var rate = decisions[i] / sum;

                    MovementQuality.Add(classId, rate * 100);
                }

                return new TaskHandling.TaskResult<Dictionary<ClassId, double>>
                {
                    Payload = MovementQuality,
                    ResultType = TaskHandling.TaskResultType.Success
                };
            }

            return new TaskHandling.TaskResult<Dictionary<ClassId, double>>
            {
                ResultType = TaskHandling.TaskResultType.Failed
            };
        }

        /// <summary>
        /// Reads all classifier state in a fixed order and stops at the first failed step,
        /// returning that step's result and keeping whatever earlier steps already stored. Trained
        /// classes come first because the template loop walks ClassifierClasses.
        /// </summary>
        public async Task<TaskHandling.TaskResult> InitializeAsync()
        {
            var readTrainedClassificationsResult = await ReadTrainedClassificationsAsync();
            if (readTrainedClassificationsResult.ResultType != TaskHandling.TaskResultType.Success)
                return readTrainedClassificationsResult;

            foreach (var value in ClassifierClasses)
            {
                var readElectrodePatternTemplateResult = await value.ReadElectrodePatternTemplateAsync();
                if (readElectrodePatternTemplateResult.ResultType != TaskHandling.TaskResultType.Success)
                    return readElectrodePatternTemplateResult;
            }

            var readMotionMappingsResult = await MotionMapping.ReadAsync();
            if (readMotionMappingsResult.ResultType != TaskHandling.TaskResultType.Success)
                return readMotionMappingsResult;

            var readSuppressionThresholdResult = await ReadNoiseRecognitionThresholdAsync();
            if (readSuppressionThresholdResult.ResultType != TaskHandling.TaskResultType.Success)
                return readSuppressionThresholdResult;

            var readMajorityVotingResult = await ReadMajorityVotingAsync();
            if (readMajorityVotingResult.ResultType != TaskHandling.TaskResultType.Success)
                return readMajorityVotingResult;

            var readNoMoveDecisionThresholdResult = await ReadNoMoveDecisionThresholdAsync();
            if (readNoMoveDecisionThresholdResult.ResultType != TaskHandling.TaskResultType.Success)
                return readNoMoveDecisionThresholdResult;

            // The type is decided last. A working test interface means TestClassifier; otherwise
            // any trained class means StoredClassifier; with neither it stays Undefined.
            ClassifierType = ClassifierType.Undefined;

            var testTheTestInterfaceResult =
                await driver.Prosthesis.MyoPlusMaster.TestInterface.TestTheTestInterfaceAsync();
            if (testTheTestInterfaceResult.IsSuccess)
                ClassifierType = ClassifierType.TestClassifier;
            else if (ClassifierClasses.Count > 0)
                ClassifierType = ClassifierType.StoredClassifier;

            return new TaskHandling.TaskResult
            {
                ResultType = TaskHandling.TaskResultType.Success
            };
        }

        /// <summary>
        /// Sends RS without a parameter and passes its outcome through; no cached property is
        /// refreshed here.
        /// </summary>
        public async Task<TaskHandling.TaskResult> LoadAsync()
        {
            var result = await driver.SendCommandAsync<IxravanCommand>(
                new IxravanCommand { CommandType = "RS" },
                6000);
            return TaskHandling.TaskResult.FromSendCommandResult(result);
        }

        /// <summary>
        /// Expects exactly four bytes in the layout WriteMajorityVotingAsync sends: pool size at 0
        /// and minimum occurrences at 2. Any other length, including a null payload, fails without
        /// an error code, while a failed send falls through to the converted send result.
        /// </summary>
        public async Task<TaskHandling.TaskResult> ReadMajorityVotingAsync()
        {
            var result = await driver.SendCommandAsync<IxravanCommand>(
                new IxravanCommand { CommandType = "Rh" },
                6000);

            if (result.ResultType == SendCommandResultType.Success)
            {
                if (result.IxravanCommand.Response.Payload?.Length == 4)
                {
                    PoolSizeForMajorityVoting = result.IxravanCommand.Response.Payload[0];
                    MinimumOccurencesForMajorityVoting = result.IxravanCommand.Response.Payload[2];
                }
                else
                {
                    return new TaskHandling.TaskResult
                    {
                        ResultType = TaskHandling.TaskResultType.FailedWithErrorCode
                    };
                }
            }

            return TaskHandling.TaskResult.FromSendCommandResult(result);
        }

        /// <summary>
        /// Keeps the low seven bits of the first byte, so 0x85 reads as 5. A failed send and an
        /// empty payload both return FailedWithErrorCode without setting ErrorCode.
        /// </summary>
        public async Task<TaskHandling.TaskResult> ReadNoiseRecognitionThresholdAsync()
        {
            var result = await driver.SendCommandAsync<IxravanCommand>(
                new IxravanCommand { CommandType = "RV" },
                6000);

            if (result.ResultType == SendCommandResultType.Success && !result.IxravanCommand.Response.Payload.IsNullOrEmpty())
            {
                NoiseRecognitionThreshold = result.IxravanCommand.Response.Payload[0] & 0x7F;
            }
            else
            {
                return new TaskHandling.TaskResult
                {
                    ResultType = TaskHandling.TaskResultType.FailedWithErrorCode
                };
            }

            return TaskHandling.TaskResult.FromSendCommandResult(result);
        }

        /// <summary>
        /// Reads the first payload byte unmasked, range 0 to 255, and handles failure as
        /// ReadNoiseRecognitionThresholdAsync does.
        /// </summary>
        public async Task<TaskHandling.TaskResult> ReadNoMoveDecisionThresholdAsync()
        {
            var result = await driver.SendCommandAsync<IxravanCommand>(
                new IxravanCommand { CommandType = "Rm" },
                6000);

            if (result.ResultType == SendCommandResultType.Success && !result.IxravanCommand.Response.Payload.IsNullOrEmpty())
            {
                NoMoveDecisionThreshold = result.IxravanCommand.Response.Payload[0];
            }
            else
            {
                return new TaskHandling.TaskResult
                {
                    ResultType = TaskHandling.TaskResultType.FailedWithErrorCode
                };
            }

            return TaskHandling.TaskResult.FromSendCommandResult(result);
        }

        /// <summary>
        /// Sends RD and passes its outcome through; ClassifierClasses and ClassifierType are not
        /// refreshed here.
        /// </summary>
        public async Task<TaskHandling.TaskResult> LoadStandardClassifierAsync()
        {
            var result = await driver.SendCommandAsync<IxravanCommand>(
                new IxravanCommand { CommandType = "RD" },
                6000);

            return TaskHandling.TaskResult.FromSendCommandResult(result);
        }

        /// <summary>
        /// Fetches the trained class list and then the deactivated id set, needs both to succeed,
        /// and marks each class whose id is in the set as disabled before publishing the list. On
        /// any failure ClassifierClasses keeps its previous value.
        /// </summary>
        public async Task<TaskHandling.TaskResult> ReadTrainedClassificationsAsync()
        {
            // Read deactivated class ids.
            var trainedClassificationsResult = await ReadTrainedClassifierFromMasterAsync();
            var deactivatedIdsResult = await GetDeactivatedMovementPatternIdsAsync();

            if (deactivatedIdsResult.IsSuccess && trainedClassificationsResult.IsSuccess)
            {
                if (trainedClassificationsResult.Payload!=null)
                {
                    var deactivatedIds = deactivatedIdsResult.Payload;
                
                    foreach (var classifierClass in trainedClassificationsResult.Payload)
                    {
                        if (deactivatedIds.Contains(classifierClass.Id))
                        {
                            classifierClass.Enabled = false;
                        }
                    }

                    ClassifierClasses = trainedClassificationsResult.Payload;                
                }
                else
                {
                    ClassifierClasses = trainedClassificationsResult.Payload;                
                    return new TaskHandling.TaskResult
                    {
                        ResultType = TaskHandling.TaskResultType.Success
                    };
                }
            }
            else
            {
                return new TaskHandling.TaskResult
                {
                    ResultType = TaskHandling.TaskResultType.Failed
                };
            }

            return new TaskHandling.TaskResult
            {
                ResultType = TaskHandling.TaskResultType.Success
            };
        }

        /// <summary>
        /// Sends Rf and treats each response byte as a class id, skipping Relax and zero. A failed
        /// send returns a null payload with the mapped result type, while a successful send with a
        /// null payload yields an empty list.
        /// </summary>
        internal async Task<TaskHandling.TaskResult<List<ClassifierClass>>> ReadTrainedClassifierFromMasterAsync()
        {
            var result = await driver.SendCommandAsync<IxravanCommand>(
                new IxravanCommand { CommandType = "Rf" },
                6000);

            if (result.ResultType != SendCommandResultType.Success)
            {
                return new TaskHandling.TaskResult<List<ClassifierClass>>
                {
                    ResultType = result.ResultType.ToTaskResultType(),
                    Payload = null
                };
            }

            var payload = result.IxravanCommand.Response.Payload;
            var classifierClasses = new List<ClassifierClass>();

            if (result.ResultType == SendCommandResultType.Success && payload != null)
            {
                foreach (var value in result.IxravanCommand.Response.Payload)
                {
                    var classId = (ClassId)value;

                    if (classId != ClassId.Relax && classId != 0x00)
                        classifierClasses.Add(new ClassifierClass(driver) { Id = classId });
                }

                return new TaskHandling.TaskResult<List<ClassifierClass>>
                {
                    ResultType = TaskHandling.TaskResultType.Success,
                    Payload = classifierClasses
                };
            }

            return new TaskHandling.TaskResult<List<ClassifierClass>>
            {
                ResultType = result.ResultType.ToTaskResultType(),
                Payload = classifierClasses
            };
        }

        /// <summary>
        /// Sends RB and passes its outcome through unchanged.
        /// </summary>
        public async Task<TaskHandling.TaskResult> StoreAsync()
        {
            var result = await driver.SendCommandAsync<IxravanCommand>(
                new IxravanCommand { CommandType = "RB" },
                6000);

            return TaskHandling.TaskResult.FromSendCommandResult(result);
        }

        /// <summary>
        /// Sends pool size and minimum occurrences in bytes 0 and 2 with zero padding, which is the
        /// same four-byte layout ReadMajorityVotingAsync parses, and caches both values only on
        /// success.
        /// </summary>
        public async Task<TaskHandling.TaskResult> WriteMajorityVotingAsync(byte poolsize, byte minimumOccurrences)
        {
            var parameter = new byte[]
            {
                poolsize,
                0x00,
                minimumOccurrences,
                0x00
            };

            var result = await driver.SendCommandAsync<IxravanCommand>(
                new IxravanCommand { CommandType = "RH", Parameter = parameter },
                6000);

            if (result.ResultType == SendCommandResultType.Success)
            {
                PoolSizeForMajorityVoting = poolsize;
                MinimumOccurencesForMajorityVoting = minimumOccurrences;
            }

            return TaskHandling.TaskResult.FromSendCommandResult(result);
        }

        /// <summary>
        /// The int is cut to its low byte when sent, so 300 goes out as 44 while 300 is cached;
        /// values read back later are masked to 0 to 127.
        /// </summary>
        public async Task<TaskHandling.TaskResult> WriteNoiseRecognitionThresholdAsync(int threshold)
        {
            var parameter = new[] { (byte)threshold };

            var result = await driver.SendCommandAsync<IxravanCommand>(
                new IxravanCommand { CommandType = "Rv", Parameter = parameter },
                6000);

            if (result.ResultType == SendCommandResultType.Success)
            {
                NoiseRecognitionThreshold = threshold;
            }

            return TaskHandling.TaskResult.FromSendCommandResult(result);
        }

        /// <summary>
        /// Caches the sent byte only after the device accepts it.
        /// </summary>
        public async Task<TaskHandling.TaskResult> WriteNoMoveDecisionThresholdAsync(byte threshold)
        {
            var parameter = new[] { threshold };

            var result = await driver.SendCommandAsync<IxravanCommand>(
                new IxravanCommand { CommandType = "RM", Parameter = parameter },
                6000);

            if (result.ResultType == SendCommandResultType.Success)
            {
                NoMoveDecisionThreshold = threshold;
            }

            return TaskHandling.TaskResult.FromSendCommandResult(result);
        }

        /// <summary>
        /// Asks the device which classification ids the given recording covers. The recording id
        /// goes low byte first in two bytes, so 300 becomes 0x2C, 0x01 and higher bits are dropped;
        /// the third byte is 1 when all classifications are considered. Each response byte becomes
        /// one UsedClassificationIds entry, and the decision rows are read separately. A device
        /// error keeps its error code, and any other failure returns Failed.
        /// </summary>
        private async Task<TaskHandling.TaskResult<ConfusionMatrix>> CalculateConfusionMatrixForRecordingIdAsync(
            int recordingId, bool considerAllClassifications)
        {
            var commandParameter = new byte[3];
            commandParameter[0] = (byte)recordingId;
            commandParameter[1] = (byte)(recordingId >> 8);
            commandParameter[2] = (byte)(considerAllClassifications == true ? 1 : 0);

            var result = await driver.SendCommandAsync<IxravanCommand>(
                new IxravanCommand { CommandType = "RQ", Parameter = commandParameter },
                6000);

            if (result.ResultType == SendCommandResultType.Success)
            {
                var confusionMatrix = new ConfusionMatrix(driver);

                foreach (var code in result.IxravanCommand.Response.Payload)
                {
                    confusionMatrix.UsedClassificationIds.Add(code);
                }

                return new TaskHandling.TaskResult<ConfusionMatrix>
                {
                    ResultType = TaskHandling.TaskResultType.Success,
                    Payload = confusionMatrix
                };
            }
            if (result.ResultType == SendCommandResultType.ErrorReceived)
            {
                return new TaskHandling.TaskResult<ConfusionMatrix>
                {
                    ErrorCode = result.IxravanCommand.Response.ErrorCode,
                    ResultType = TaskHandling.TaskResultType.FailedWithErrorCode
                };
            }
            return new TaskHandling.TaskResult<ConfusionMatrix>
            {
                ResultType = TaskHandling.TaskResultType.Failed
            };
        }

        /// <summary>
        /// Sends Re with a one-byte parameter and turns every response byte into a ClassId; a null
        /// payload on success gives an empty set. Any non-success result returns Failed without a
        /// payload, which makes ReadTrainedClassificationsAsync fail.
        /// </summary>
        private async Task<TaskHandling.TaskResult<HashSet<ClassId>>> GetDeactivatedMovementPatternIdsAsync()
        {
            var commandParameter = new byte[1];

            var result = await driver.SendCommandAsync<IxravanCommand>(
                new IxravanCommand { CommandType = "Re", Parameter = commandParameter },
                6000);

            if (result.ResultType == SendCommandResultType.Success)
            {
                var deactivatedMovementPatternIDs = new HashSet<ClassId>();

                if (result.IxravanCommand.Response.Payload != null)
                {
                    foreach (var id in result.IxravanCommand.Response.Payload)
                    {
                        deactivatedMovementPatternIDs.Add((ClassId)(int)id);
                    }
                }

                return new TaskHandling.TaskResult<HashSet<ClassId>>
                {
                    ResultType = TaskHandling.TaskResultType.Success,
                    Payload = deactivatedMovementPatternIDs
                };
            }

            return new TaskHandling.TaskResult<HashSet<ClassId>>
            {
                ResultType = TaskHandling.TaskResultType.Failed
            };
        }
    }
}
