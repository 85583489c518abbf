/*
 * Stores a list of recording ids in device memory as a 16-bit count followed by one 16-bit value
 * per id. The values are encoded with BitConverter and read back with BinaryReader.
 */
using BrivaNex.Enumerations;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BrivaNex.TransparentMemory
{
    public class UsedRecordingIdsForTestClassifier : TransparentMemoryItem
    {
        public override TransparentMemoryStartAddress Address { get; set; } = TransparentMemoryStartAddress.UsedRecordingIdsForTestClassifier;

        public override TransparentMemoryPartitionSize Size { get; set; } = TransparentMemoryPartitionSize.RecentlyUsedRecordingIds;

        public List<int> UsedRecordingIds { get; set; } = new List<int>();

        public UsedRecordingIdsForTestClassifier(BrivaNex driver) : base(driver) { }

        protected override byte[] GetTransparentMemoryItemData()
        {
            // Example: ids 5 and 300 give six bytes on a little-endian host: 02 00, 05 00, 2C 01.
            var returnValues = new List<byte>();

            // first there will be a short, indicating the number of recordings available
            returnValues.AddRange(BitConverter.GetBytes(Convert.ToInt16(UsedRecordingIds.Count)));

            // iterate recordings and encode them
            foreach (var recordingId in UsedRecordingIds)
            {
                // Convert.ToInt16 throws OverflowException for an id outside -32768 to 32767, so
                // such an id stops the write.
                returnValues.AddRange(BitConverter.GetBytes(Convert.ToInt16(recordingId)));
            }

            return returnValues.ToArray();
        }

        protected override bool ParseReceivedTransparentMemoryItemData(byte[] receivedData)
        {
            UsedRecordingIds.Clear();

            var reader = new BinaryReader(new MemoryStream(receivedData));

            // A count of zero or below yields an empty list, while a count larger than the data
            // holds makes ReadInt16 throw EndOfStreamException.
            var numberOfUsedIdsForTestClassifier = reader.ReadInt16();

            for (int i = 0; i < numberOfUsedIdsForTestClassifier; ++i)
            {
                UsedRecordingIds.Add(reader.ReadInt16());
            }

            return true;
        }
    }
}
