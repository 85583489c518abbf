/*
 * Writes a fixed eight-byte reference pattern and, on reading, keeps the raw bytes to compare with
 * it. IsSignatureEqualToReferenceSignature is false until data has been parsed, and stays false
 * unless the stored bytes equal the reference exactly.
 */
using System;
using System.Linq;
using BrivaNex.Enumerations;
using BrivaNex.Events;

namespace BrivaNex.TransparentMemory
{
    public class Signature : TransparentMemoryItem
    {
        private static readonly byte[] referenceSignature = {0x00, 0xaa, 0x55, 0xff, 0x00, 0x55, 0xaa, 0xff};
        private byte[] signatureBytes;

        public override TransparentMemoryStartAddress Address { get; set; } = TransparentMemoryStartAddress.Signature;

        public override TransparentMemoryPartitionSize Size { get; set; } = TransparentMemoryPartitionSize.CustomInformation;

        public Signature(BrivaNex driver) : base(driver)
        {
        }

        public bool IsSignatureEqualToReferenceSignature => CheckSignatureEquality();

        protected override byte[] GetTransparentMemoryItemData()
        {
            return referenceSignature;
        }
        protected override bool ParseReceivedTransparentMemoryItemData(byte[] receivedData)
        {
            signatureBytes = receivedData;
            return true;
        }

        private bool CheckSignatureEquality()
        {
            if (signatureBytes == null)
            {
                return false;
            }

            // SequenceEqual also compares lengths, so received data with any extra or missing
            // bytes does not match.
            return signatureBytes.SequenceEqual(referenceSignature);
        }
    }
}
