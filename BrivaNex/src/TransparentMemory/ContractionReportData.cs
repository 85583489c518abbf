/*
 * Converts contraction samples to and from the contraction report buffer. Samples are grouped by
 * recognized class 0–9, and each class takes one byte per sample. Writing scales all sums by one
 * common right shift so the largest one fits a byte. Reading rebuilds 40 samples for each of the
 * 10 classes from a class-major layout.
 */
using System;
using BrivaNex.Enumerations;
using BrivaNex.Events;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BrivaNex.MovementPatterns.Hand;
using BrivaNex.MovementPatterns.Rotator;
using BrivaNex.Helper;
using BrivaNex.Prosthesis.MyoPlusMaster;

namespace BrivaNex.TransparentMemory
{
    public class ContractionReportData : TransparentMemoryItem
    {
        /// <summary>
        /// Number of samples per class in a received buffer; together with the 10 classes it makes
        /// reading need at least 400 bytes.
        /// </summary>
        private const int DEFAULT_RECORDING_TIME = 40;
        private const int MAX_RECOGNIZEABLE_MOTION_CLASS_IDS = 10;

        public override TransparentMemoryStartAddress Address { get; set; } = TransparentMemoryStartAddress.ContractionReportBuffer;
        public List<ContractionProgress> ContractionProgresses{ get; set; } = new List<ContractionProgress>();
        public override TransparentMemoryPartitionSize Size { get; set; } = TransparentMemoryPartitionSize.ContractionReportBuffer;

        public ContractionReportData(BrivaNex driver) : base(driver)
        {
        }

        protected override byte[] GetTransparentMemoryItemData()
        {
            // ContractionProgresses must not be empty here, since Max of an empty sequence throws.
            var max = ContractionProgresses.Max(x => x.ElectrodeSignalSum);
            int shift = 0;
            // The shift is picked from the largest sum. For example, a maximum of 700 is over 511,
            // so shift = 2 and 700 >> 2 = 175; a maximum of 1024 gives shift 3 and 128.
            if (max>1023) {
                shift = 3;
            } else if (max>511) {
                shift = 2;
            } else if (max > 255) {
                shift = 1;
            }

            var contractionReportData = new List<byte>();
            // Output is ordered by class 0 to 9, keeping list order within each class. Entries
            // with classes outside 0–9 are left out.
            for (var i = 0; i < MAX_RECOGNIZEABLE_MOTION_CLASS_IDS; i++)
            {
                foreach (ContractionProgress con in ContractionProgresses.FindAll(x => x.RecognizedClass == i))
                {
                    contractionReportData.Add((byte)(con.ElectrodeSignalSum >> shift));
                }
            }

            return contractionReportData.ToArray();
        }

        protected override bool ParseReceivedTransparentMemoryItemData(byte[] receivedData)
        {
            ContractionProgresses.Clear();
            for (int j = 0; j < DEFAULT_RECORDING_TIME; j++)
            {
                for (byte i = 0; i < MAX_RECOGNIZEABLE_MOTION_CLASS_IDS; i++)
                {
                    // Parsed items are appended to the list cleared above, so each read replaces
                    // earlier entries.
                    ContractionProgresses.Add(new ContractionProgress
                    {
                        ElapsedTimeSinceStart = TimeSpan.FromMilliseconds(j),
                        ElectrodeSignalSum = receivedData[j + i * DEFAULT_RECORDING_TIME],
                        RecognizedClass = i
                    });
                }
            }

            return true;
        }
    }
}
