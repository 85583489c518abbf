/*
 * Holds one confusion matrix as rows of 16-bit decision counts keyed by classification id.
 * Classifier fills UsedClassificationIds from a recording's response, then ReadDecisionsAsync
 * fetches one row per id, and Classifier sums several such matrices in place. ToStringArray
 * formats the driver's current Classifier.ConfusionMatrix as a labelled percentage table.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrivaNex.Commands;
using BrivaNex.Enumerations;
using BrivaNex.TaskHandling;

namespace BrivaNex.Classifier
{
    public class ConfusionMatrix
    {
        private readonly BrivaNex driver;
        public Dictionary<byte, List<short>> DecisionValuesDictionary { get; set; } = new Dictionary<byte, List<short>>();
        public List<byte> UsedClassificationIds { get; set; } = new List<byte>();

        public ConfusionMatrix(BrivaNex driver)
        {
            this.driver = driver;
        }

        /// <summary>
        /// Clears earlier rows, then sends one Rq per used id in list order and parses each payload
        /// as little-endian 16-bit values; an odd trailing byte is ignored, so 7 bytes give 3
        /// values. The first failed request returns its result and leaves the rows read so far in
        /// place. A repeated id makes Add throw.
        /// </summary>
        public async Task<TaskResult> ReadDecisionsAsync()
        {
            var commandParameter = new byte[1];

            DecisionValuesDictionary.Clear();

            foreach (var usedClassificationId in UsedClassificationIds)
            {
                commandParameter[0] = usedClassificationId;

                var result = await driver.SendCommandAsync<IxravanCommand>(
                    new IxravanCommand { CommandType = "Rq", Parameter = commandParameter },
                    6000);

                if (result.ResultType == SendCommandResultType.Success)
                {
                    int recordLength = (result.IxravanCommand.Response.Payload.Length / 2);

                    BinaryReader reader = new BinaryReader(new MemoryStream(result.IxravanCommand.Response.Payload));

                    var decisionValues = new List<short>();

                    for (int i = 0; i < recordLength; i++)
                    {
                        decisionValues.Add(reader.ReadInt16());
                    }

                    DecisionValuesDictionary.Add(usedClassificationId, decisionValues);
                }
                else
                {
                    return TaskResult.FromSendCommandResult(result);
                }
            }

            return new TaskResult
            {
                ResultType = TaskResultType.Success
            };
        }

        /// <summary>
        /// Builds a table of count plus 1 rows and count plus 2 columns from the driver's
        /// Classifier.ConfusionMatrix, not from this instance. Row 0 and column 0 carry labels,
        /// only for the first ten rows; the last column holds each row's total, and the other cells
        /// hold each value as a percentage of its row. With three rows, row [2,1,1] prints 50.00,
        /// 25.00 and 25.00 with total 4, while a row summing to zero prints raw values. Rows are
        /// looked up by the keys 0 to count minus 1.
        /// </summary>
        public string[,] ToStringArray()
        {
            string[] classificationLabels = { "NDe", "NoM", "HaO", "Tri", "PwG", "AIx", "PzO", "PzC", "RUp", "RDn" };
            string[,] base10DigitsConfusionMatrix = null;

            var confusionMatrix = driver.Prosthesis.MyoPlusMaster.Classifier.ConfusionMatrix;
            
                base10DigitsConfusionMatrix = new string[confusionMatrix.DecisionValuesDictionary.Count + 1, confusionMatrix.DecisionValuesDictionary.Count + 2];

                base10DigitsConfusionMatrix[0, 0] = string.Empty;

                for (var i = 0; i < classificationLabels.Length && i < confusionMatrix.DecisionValuesDictionary.Count; i++)
                {
                    base10DigitsConfusionMatrix[0, i + 1] = classificationLabels[i];
                    base10DigitsConfusionMatrix[i + 1, 0] = classificationLabels[i];
                }

                base10DigitsConfusionMatrix[0, base10DigitsConfusionMatrix.GetUpperBound(1)] = "Sum";

                for (byte i = 0; i < base10DigitsConfusionMatrix.GetUpperBound(0); i++)
                {
                    for (var j = 0; j < base10DigitsConfusionMatrix.GetUpperBound(1) - 1; j++)
                    {
                        if (confusionMatrix.DecisionValuesDictionary[i].Sum(x => x) > 0)
                        {
                            base10DigitsConfusionMatrix[i + 1, j + 1] = ((confusionMatrix.DecisionValuesDictionary[i][j] * 100.00) / confusionMatrix.DecisionValuesDictionary[i].Sum(x => x)).ToString("N2");
                        }
                        else
                        {
                            base10DigitsConfusionMatrix[i + 1, j + 1] = confusionMatrix.DecisionValuesDictionary[i][j].ToString("N2");
                        }
                    }

                    base10DigitsConfusionMatrix[i + 1, base10DigitsConfusionMatrix.GetUpperBound(1)] = confusionMatrix.DecisionValuesDictionary[i].Sum(x => x).ToString();
                }
            
            return base10DigitsConfusionMatrix;
        }
    }
}
