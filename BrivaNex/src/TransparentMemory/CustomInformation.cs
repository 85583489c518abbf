/*
 * Packs user settings into a custom-information block and reads them back. The block holds a
 * movement-selection bitmask, a settings byte, the electrode count, a transmission-control byte
 * that is always written as zero, and a bitmap of locked recording ids from byte 4 on. Writing and
 * parsing use the same byte positions, with settings bit 1 inverted to mean left-handed.
 */
using System;
using BrivaNex.Enumerations;
using BrivaNex.Events;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BrivaNex.Helper;
using BrivaNex.MovementPatterns;
using BrivaNex.MovementPatterns.Hand;
using BrivaNex.MovementPatterns.Rotator;

namespace BrivaNex.TransparentMemory
{
    public class CustomInformation : TransparentMemoryItem
    {
        public override TransparentMemoryStartAddress Address { get; set; } = TransparentMemoryStartAddress.CustomInformation;

        public TerminalDeviceType TerminalDeviceType { get; set; } = TerminalDeviceType.NotDefined;

        public override TransparentMemoryPartitionSize Size { get; set; } = TransparentMemoryPartitionSize.CustomInformation;

        public CustomInformation(BrivaNex driver) : base(driver)
        {
        }

        public bool IsRightHandedProsthesis { get; set; }

        public List<int> LockedRecordingIds { get; set; }

        public byte NumberOfExistingElectrodes { get; set; }

        public bool RememberUserMovementSelection { get; set; }

        public bool RotationIsDeactivated { get; set; }

        public bool ProsthesisIsConfigured { get; set; }

        public List<MovementPattern> UserCalibrationMovementPatterns { get; set; }

        protected override byte[] GetTransparentMemoryItemData()
        {
            // One bit per movement pattern. It is written only when RememberUserMovementSelection
            // is true, and UserCalibrationMovementPatterns must then be non-null.
            byte movementPatternSelectionFlags = new byte();
            if (RememberUserMovementSelection == true)
            {
                foreach (MovementPattern movementPattern in UserCalibrationMovementPatterns)
                {
                    SetBitForMovementPattern(ref movementPatternSelectionFlags, movementPattern);
                }
            }

            // Settings layout: bit 0 remembers the selection, bit 1 marks a left-handed
            // prosthesis, bit 2 means rotation is deactivated, bit 3 means configured, and the
            // upper four bits hold TerminalDeviceType.
            byte settings = 0;
            if (RememberUserMovementSelection == true)
            {
                settings.SetBit(0);
            }

            if (IsRightHandedProsthesis == false)
            {
                settings.SetBit(1);
            }
            
            if (RotationIsDeactivated)
            {
                settings.SetBit(2);
            }

            if (ProsthesisIsConfigured)
            {
                settings.SetBit(3);
            }

            // For example, a right-handed, configured prosthesis whose device type value is 2
            // gives 0b0010_1000. Only a type value of 0–15 fits the high nibble.
            settings = (byte)(settings | ((byte)TerminalDeviceType << 4));

            var termConfig = NumberOfExistingElectrodes;

            // Always written as zero; parsing skips this byte.
            var transmissionControl = new byte();
            // Four bytes give room for ids 0–31 in the write direction. A null or empty
            // LockedRecordingIds leaves them all zero.
            var lockedRecordingIds = new byte[4];
            if (LockedRecordingIds != null && LockedRecordingIds.Count > 0)
            {
                foreach (var locked in LockedRecordingIds)
                {
                    lockedRecordingIds = lockedRecordingIds.SetBitWithinByteArray(locked);
                }
            }

            var result = new List<byte>
            {
                movementPatternSelectionFlags,
                settings,
                termConfig,
                transmissionControl
            };
            result.AddRange(lockedRecordingIds);
            return result.ToArray();
        }

        protected override bool ParseReceivedTransparentMemoryItemData(byte[] receivedData)
        {
            var msBytePosition = 0;

            // Bit i maps to a fixed pattern through GetMovementPatternForBitIndex. Set bits are
            // read whatever the remember flag says.
            var patternSelectionFlags = receivedData[msBytePosition];
            var movementList = new List<MovementPattern>();
            for (var i = 0; i < 8; i++)
            {
                if (patternSelectionFlags.IsBitSet(i))
                {
                    movementList.Add(GetMovementPatternForBitIndex(i));
                }
            }

            UserCalibrationMovementPatterns = movementList;

            var settingsFlags = receivedData[msBytePosition + 1];
            RememberUserMovementSelection = settingsFlags.IsBitSet(0);
            // Bit 1 set means left-handed, so right-handed is its negation, mirroring the write
            // side.
            IsRightHandedProsthesis = settingsFlags.IsBitSet(1) == false;
            RotationIsDeactivated = settingsFlags.IsBitSet(2);
            ProsthesisIsConfigured = settingsFlags.IsBitSet(3);
            TerminalDeviceType = (TerminalDeviceType) ((settingsFlags & 0b1111_0000) >> 4);

            var termConfig = receivedData[msBytePosition+2];
            NumberOfExistingElectrodes = termConfig;

            var lockedIndices = new List<int>();
            // The bitmap runs from byte 4 to the end of the received data, so a longer buffer
            // yields higher ids. Byte position p and bit b give id (p - 4) * 8 + b; for example,
            // bit 3 of byte 5 is id 11.
            for (var monotonicPosition = (msBytePosition + 4); monotonicPosition < receivedData.Length; monotonicPosition++)
            {
                var zeroBasedByteArrayIndex = monotonicPosition - msBytePosition - 4;
                for (var bitIndex = 0; bitIndex < 8; bitIndex++)
                {
                    if (receivedData[monotonicPosition].IsBitSet(bitIndex))
                    {
                        lockedIndices.Add((zeroBasedByteArrayIndex * 8) + bitIndex);
                    }
                }
            }

            // The list is rebuilt from scratch, so earlier locked ids are replaced.
            LockedRecordingIds = lockedIndices;

            return true;
        }

        /// <summary>
        /// Inverse of the bit order that parsing expects; any index outside 0–7 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private MovementPattern GetMovementPatternForBitIndex(int bitIndex)
        {
            switch (bitIndex)
            {
                case 0:
                    return new OpenHand();
                case 1:
                    return new TripodGrip();
                case 2:
                    return new CloseHand();
                case 3:
                    return new ActiveIndex();
                case 4:
                    return new PrecisionOpen();
                case 5:
                    return new PrecisionClose();
                case 6:
                    return new PalmDown();
                case 7:
                    return new PalmUp();
                default:
                    throw new ArgumentOutOfRangeException("bitIndex must be between 0 and 7");
            }
        }           

        private void SetBitForMovementPattern(ref byte value, MovementPattern movementPattern)
        {
            // Mind the position of movementPattern list
            var temp = (int)movementPattern.Id - 2;
            // The bit index is the pattern's Id minus 2, so the pattern read back from a bit
            // depends on GetMovementPatternForBitIndex using the same order.
            value.SetBit(temp);
        }
    }
}
