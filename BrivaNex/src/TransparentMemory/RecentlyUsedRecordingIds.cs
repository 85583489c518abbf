/*
 * Serializes recording ids as a 16-bit count followed by one 16-bit value per id, and parses them
 * back in the same order with BinaryReader. For example, ids 3 and 258 give the six bytes 02 00 03
 * 00 02 01 when BitConverter is little-endian.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BrivaNex.Enumerations;
using BrivaNex.Events;

namespace BrivaNex.TransparentMemory
{
    public class RecentlyUsedRecordingIds : TransparentMemoryItem
    {
        public override TransparentMemoryStartAddress Address { get; set; } = TransparentMemoryStartAddress.RecentlyUsedRecordingIds;

        public override TransparentMemoryPartitionSize Size { get; set; } = TransparentMemoryPartitionSize.RecentlyUsedRecordingIds;

        public List<int> UsedRecordingIds { get; set; } = new List<int>();

        public RecentlyUsedRecordingIds(BrivaNex driver) : base(driver)
        {
        }

        protected override byte[] GetTransparentMemoryItemData()
        {
            var helperByteList = new List<byte>();
            // Convert.ToInt16 throws OverflowException when the count or an id is outside the
            // Int16 range.
            helperByteList.AddRange(BitConverter.GetBytes(Convert.ToInt16(UsedRecordingIds.Count)));
            foreach (var recordingId in UsedRecordingIds)
            {
                helperByteList.AddRange(BitConverter.GetBytes(Convert.ToInt16(recordingId)));
            }

            return helperByteList.ToArray();
        }
        protected override bool ParseReceivedTransparentMemoryItemData(byte[] receivedData)
        {
            // The existing list is cleared and refilled, not replaced. BinaryReader always reads
            // little-endian and throws EndOfStreamException if the data is shorter than the count
            // says.
            UsedRecordingIds.Clear();
            var reader = new BinaryReader(new MemoryStream(receivedData));
            var length = reader.ReadInt16();
            for (var i = 0; i < length; i++)
            {
                UsedRecordingIds.Add(reader.ReadInt16());
            }
            return true;
        }
    }
}
