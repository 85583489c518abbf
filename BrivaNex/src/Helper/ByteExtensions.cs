/*
 * Byte helpers for protocol payloads: joining two arrays, cutting one into equal chunks, and
 * testing or setting single bits, including a bit addressed across a whole array.
 */
using System;
using System.Collections.Generic;

namespace BrivaNex.Helper
{
    public static class ByteExtensions
    {
        public static byte[] Combine(this byte[] first, byte[] second)
        {
            byte[] ret = new byte[first.Length + second.Length];
            Buffer.BlockCopy(first, 0, ret, 0, first.Length);
            Buffer.BlockCopy(second, 0, ret, first.Length, second.Length);
            return ret;
        }

        public static List<byte[]> Divide(this byte[] value, int divider)
        {
            var returnList = new List<byte[]>();
            // Chunk size rounds down, so a 44-byte array split by 11 gives eleven 4-byte chunks,
            // and any remainder bytes go into no chunk; a divider of zero throws.
            int counterLength = value.Length / divider;

            for (int i = 0; i < divider; i++)
            {
                var counter = new byte[counterLength];
                Buffer.BlockCopy(value, i * counterLength, counter, 0, counterLength);
                returnList.Add(counter);
            }

            return returnList;
        }

        public static bool IsBitSet(this byte value, int bitNumber)
        {
            if (bitNumber < 0 || bitNumber > 7)
                throw new ArgumentOutOfRangeException(nameof(bitNumber), bitNumber, "bitNumber must be 0..7");

            return (value & (1 << bitNumber)) != 0;
        }

        public static void SetBit(this ref byte value, int index)
        {
            value = (byte)(value | (1 << index));
        }

        public static byte[] SetBitWithinByteArray(this byte[] byteArray, int index)
        {
            // Bits count across the array from bit 0 of byte 0, so index 10 sets bit 2 of byte 1;
            // the array is changed in place and also returned.
            int bitType = index % 8;
            int byteType = index / 8;

            byteArray[byteType].SetBit(bitType);
            return byteArray;
        }
    }
}
