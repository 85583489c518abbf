/*
 * Stores movement description strings in 128-byte slots of device memory, keyed by movement type.
 * Writing lays out two blank slots and then one zero-padded UTF-8 slot for each dictionary value.
 * Reading splits the received block into ten parts and maps parts 2 to 9 onto eight movement
 * types, leaving the first two parts unused.
 */
using BrivaNex.Enumerations;
using BrivaNex.Helper;
using BrivaNex.MovementPatterns.Hand;
using BrivaNex.MovementPatterns.Rotator;
using System;
using System.Collections.Generic;
using System.Text;

namespace BrivaNex.TransparentMemory.PhantomMovementDescription
{
    public class MovementDescriptionForTransradial : TransparentMemoryItem
    {
        private const int NUMBER_OF_MOVEMENT_DESCRIPTIONS = 10;

        public MovementDescriptionForTransradial(BrivaNex driver) : base(driver)
        {   }

        public override TransparentMemoryStartAddress Address { get; set; } = TransparentMemoryStartAddress.MovementDescriptions;

        public Dictionary<Type, string> MovementDescriptionDictionary { get; set; } = new Dictionary<Type, string>();
        public override TransparentMemoryPartitionSize Size { get; set; } = TransparentMemoryPartitionSize.MovementDescriptions;

        protected override byte[] GetTransparentMemoryItemData()
        {
            int maxNameLength = 128;

            var returnValue = new List<byte>();
            // These two zero-filled slots fill the positions that parsing skips, so the first
            // value written starts at byte offset 256.
            returnValue.AddRange(new byte[2 * maxNameLength]);

            foreach (var item in this.MovementDescriptionDictionary.Values)
            {
                string cutDownString = item.RestrictStringLength(maxNameLength);
                // Each value fills exactly 128 bytes; for example, the ASCII string "Open" takes 4
                // bytes followed by 124 zeros.
                var paddedArray = new byte[maxNameLength];

                var originalBytes = Encoding.UTF8.GetBytes(cutDownString);
                Buffer.BlockCopy(originalBytes, 0, paddedArray, 0, originalBytes.Length);
                
                returnValue.AddRange(paddedArray);
            }
            
            return returnValue.ToArray();
        }

        protected override bool ParseReceivedTransparentMemoryItemData(byte[] receivedData)
        {
            // Parsing rebuilds the dictionary from scratch, so any type held before the read but
            // not listed below is dropped.
            var memory = receivedData.Divide(NUMBER_OF_MOVEMENT_DESCRIPTIONS);

            this.MovementDescriptionDictionary.Clear();
            MovementDescriptionDictionary.Add(typeof(OpenHand), DecodeEmbeddedString(memory[2]));
            MovementDescriptionDictionary.Add(typeof(TripodGrip), DecodeEmbeddedString(memory[3]));
            MovementDescriptionDictionary.Add(typeof(CloseHand), DecodeEmbeddedString(memory[4]));
            MovementDescriptionDictionary.Add(typeof(ActiveIndex), DecodeEmbeddedString(memory[5]));
            MovementDescriptionDictionary.Add(typeof(PrecisionOpen), DecodeEmbeddedString(memory[6]));
            MovementDescriptionDictionary.Add(typeof(PrecisionClose), DecodeEmbeddedString(memory[7]));
            MovementDescriptionDictionary.Add(typeof(PalmDown), DecodeEmbeddedString(memory[8]));
            MovementDescriptionDictionary.Add(typeof(PalmUp), DecodeEmbeddedString(memory[9]));

            return true;
        }

        private string DecodeEmbeddedString(byte[] byteArray)
        {
            // Removing every NUL character strips the zero padding that the write added after the
            // text.
            return Encoding.UTF8.GetString(byteArray).Replace("\0", string.Empty);
        }
    }
}
