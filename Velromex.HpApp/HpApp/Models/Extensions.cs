/*
 * Byte-array helpers that turn a 6-byte BD address into colon-separated uppercase hex and a
 * 16-byte BLE UUID into a Guid; both reject null and any other length.
 */
namespace Velromex.HpApp.Models
{
    using System;

    /// <summary>
    /// hp app specific extensions
    /// </summary>
    internal static class Extensions
    {
        public static string ToBdAddressString(this byte[] arr)
        {
            if (arr == null)
            {
                throw new ArgumentNullException();
            }
            if (arr.Length != 6)
            {
                throw new ArgumentException("BD address shold be 6 bytes");
            }
            // For example, {0x00,0x1A,0x7D,0xDA,0x71,0x13} gives "00:1A:7D:DA:71:13".
            return $"{arr[0]:X2}:{arr[1]:X2}:{arr[2]:X2}:{arr[3]:X2}:{arr[4]:X2}:{arr[5]:X2}";
        }

        public static Guid ToBleUuid(this byte[] data)
        {
            if (data == null)
            {
                throw new ArgumentNullException();
            }
            if (data.Length != 16)
            {
                throw new ArgumentException("BLE UUID shold be 16 bytes");
            }
            // Guid(byte[]) reads its first three fields little-endian, so bytes 0–3, 4–5 and 6–7
            // are reversed. A UUID given in display byte order then prints in that same order.
            return new Guid(new byte[] { data[3], data[2], data[1], data[0], data[5], data[4], data[7], data[6], data[8], data[9], data[10], data[11], data[12], data[13], data[14], data[15], });
        }
    }
}
