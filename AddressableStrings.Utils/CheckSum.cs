/*
 * Validates byte packets whose last byte holds the 8-bit sum of the bytes before it, wrapping
 * modulo 256. The overloads check a whole array, its first length bytes, or a four-byte window at
 * an offset.
 */
using System;

namespace AddressableStrings.Utils {
    public static class CheckSum {
        public static byte CalculateChecksum(byte[] data) {
            byte checkSum = 0;
            // Stops before the final byte, which holds the expected sum; e.g. 0x80 + 0x90 = 0x110
            // wraps to 0x10.
            for (uint i = 0; i < (data.Length - 1); i++)
            {
                checkSum = (byte)(checkSum + data[i]);
            }
            return checkSum;
        }
        public static bool Checksum(byte[] data) {
            byte checkSum = 0;
            for (uint i = 0; i < (data.Length - 1); i++)
            {
                checkSum = (byte)(checkSum + data[i]);
            }
            return ( checkSum == data[data.Length - 1]);
        }
        public static bool Checksum(byte[] data, byte length) {
            byte checkSum = 0;
            for (uint i = 0; i < (length - 1); i++) {
                checkSum = (byte)(checkSum + data[i]);
            }
            return (checkSum == data[length - 1]);
        }
        public static bool Checksum(byte[] data, uint offset) {
            // Copies the four bytes at offset, so the first three are summed and compared with the
            // fourth.
            byte[] temp = new byte[4];
            Array.Copy(data, offset, temp, 0, 4);
            return Checksum(temp);
        }
    }
}
