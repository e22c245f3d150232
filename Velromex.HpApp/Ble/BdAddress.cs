/*
 * Converts colon-separated text addresses into byte arrays and compares such arrays, either in
 * full or by their first three bytes against a manufacturer prefix. Parse wraps TryParse and turns
 * a failed match into a FormatException.
 */
using System;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Linq;
namespace Velromex.Ble
{
    public static class BdAddress
    {
		/// <summary>
		/// Expects six colon-separated hex pairs such as "AA:BB:CC:DD:EE:FF".
		/// </summary>
		private static readonly Regex _bdAddressRe = new Regex("^([0-9a-fA-F]{2}):([0-9a-fA-F]{2}):([0-9a-fA-F]{2}):([0-9a-fA-F]{2}):([0-9a-fA-F]{2}):([0-9a-fA-F]{2})$");
        public static byte[] Parse(string str)
        {
            if (TryParse(str, out byte[] bdAddress))
            {
                return bdAddress;
            }
            else {
                throw new FormatException();
            }
        }
        public static bool TryParse(string str, out byte[] bdAddress)
        {
            var match = _bdAddressRe.Match(str);
            if (match.Success)
            {
                // Each group holds exactly two hex digits, so byte.Parse cannot overflow;
                // "AA:BB:CC:DD:EE:FF" gives {0xAA, 0xBB, 0xCC, 0xDD, 0xEE, 0xFF} in text order.
                bdAddress = new byte[] {
                    byte.Parse(match.Groups[1].Value, NumberStyles.HexNumber),
                    byte.Parse(match.Groups[2].Value, NumberStyles.HexNumber),
                    byte.Parse(match.Groups[3].Value, NumberStyles.HexNumber),
                    byte.Parse(match.Groups[4].Value, NumberStyles.HexNumber),
                    byte.Parse(match.Groups[5].Value, NumberStyles.HexNumber),
                    byte.Parse(match.Groups[6].Value, NumberStyles.HexNumber)
                };
                return true;
            }
            else {
                bdAddress = null;
                return false;
            }
        }
		/// <summary>
		/// Only arrays of exactly six bytes can be equal; a null or any other length gives false,
		/// even when both sides are identical.
		/// </summary>
		public static bool IsEquals(byte[] lhs, byte[] rhs)
		{
            return lhs != null && rhs != null && 
                lhs.Length == 6 && rhs.Length == 6 &&
                lhs.SequenceEqual(rhs);
		}
		/// <summary>
		/// Matches the first three address bytes against the first three manufacturer bytes. A null
		/// or non-six-byte address gives false, while a null manufacturer or one shorter than three
		/// bytes throws.
		/// </summary>
		public static bool CheckManufacturer(byte[] bdAddress, byte[] manufacturer)
		{
            if (manufacturer == null)
            {
                throw new ArgumentNullException();
            }
            if (manufacturer.Length < 3)
            {
                throw new ArgumentException();
            }
            return bdAddress != null && manufacturer != null &&
                bdAddress.Length == 6 &&
                bdAddress[0] == manufacturer[0] && bdAddress[1] == manufacturer[1] && bdAddress[2] == manufacturer[2];
		}
    }
}
