/*
 * Wraps a raw characteristic payload and reads little-endian integers and UTF-8 text from it at
 * byte offsets. Each reader comes in two forms: one returns false with a zero or null result when
 * the buffer is null or too short, and the other substitutes a default. The signed readers call
 * the unsigned ones and reinterpret the bits.
 */
using System.Text;

namespace Velromex.Ble
{
    public struct BleValue
    {
        public byte[] Data;

        /// <summary>
        /// Returns a new zero-length array, so Length is 0 and every fixed-size reader at a
        /// non-negative offset reports failure.
        /// </summary>
        public static BleValue Empty => new BleValue(new byte[0]);

        public BleValue(byte[] data)
        {
            Data = data;
        }

        public byte GetByte(int at, byte defaultValue = 0) =>
            GetByte(at, out var ret) ? ret : defaultValue;
        public short GetShort(int at, short defaultValue = 0) =>
            GetShort(at, out var ret) ? ret : defaultValue;
        public ushort GetUShort(int at, ushort defaultValue = 0) =>
            GetUShort(at, out var ret) ? ret : defaultValue;
        public int GetInt(int at, int defaultValue = 0) =>
            GetInt(at, out var ret) ? ret : defaultValue;
        public uint GetUInt(int at, uint defaultValue = 0) =>
            GetUInt(at, out var ret) ? ret : defaultValue;

        public bool GetByte(int at, out byte ret)
        {
            if(Data != null && Data.Length > at)
            {
                ret = Data[at];
                return true;
            }
            else
            {
                ret = 0;
                return false;
            }
        }

        public bool GetShort(int at, out short ret)
        {
            var b = GetUShort(at, out var t);
            ret = (short)t;
            return b;
        }
        public bool GetUShort(int at, out ushort ret)
        {
            // Needs the bytes at at and at+1, low byte first, so Data {0x34, 0x12} read at 0
            // yields 0x1234.
            if(Data != null && Data.Length > (at + 1))
            {
                ret = (ushort)((Data[at+1] << 8) | Data[at]);
                return true;
            }
            else
            {
                ret = 0;
                return false;
            }
        }

        public bool GetInt24(int at, out int ret)
        {
            var b = GetUInt24(at, out var t);
            // Shifting the 24-bit value to the top of the int and arithmetically back sign-extends
            // it: 0xFFFFFE becomes 0xFFFFFE00 (-512), then -2.
            ret = (int)(t << 8) >> 8;
            return b;
        }
        public bool GetUInt24(int at, out uint ret)
        {
            if(Data != null && Data.Length > (at + 2))
            {
                ret = (uint)((Data[at+2] << 16) | (Data[at+1] << 8) | Data[at]);
                return true;
            }
            else
            {
                ret = 0;
                return false;
            }
        }

        public bool GetInt(int at, out int ret)
        {
            var b = GetUInt(at, out var t);
            ret = (int)t;
            return b;
        }

        public bool GetUInt(int at, out uint ret)
        {
            if(Data != null && Data.Length > (at + 3))
            {
                // Byte at+3 is the most significant, so {0x01, 0x00, 0x00, 0x80} reads as
                // 0x80000001, which GetInt then reinterprets as a negative int.
                ret = (uint)((Data[at+3] << 24) | (Data[at+2] << 16) | (Data[at+1] << 8) | Data[at]);
                return true;
            }
            else
            {
                ret = 0;
                return false;
            }
        }

        public string GetString(string defaultValue = "") =>
            GetString(0, defaultValue);
        public string GetString(int offset, string defaultValue = "") =>
            Data != null ? Encoding.UTF8.GetString(Data, offset, Data.Length-offset) : defaultValue;

        public bool GetString(out string ret) =>
            GetString(0, out ret);
        public bool GetString(int offset, out string ret)
        {
            if(Data != null)
            {
                ret = Encoding.UTF8.GetString(Data, offset, Data.Length-offset);
                return true;
            }
            else
            {
                ret = null;
                return false;
            }
        }

        /// <summary>
        /// Zero for a null buffer, so callers can test the length without a null check.
        /// </summary>
        public int Length => Data?.Length ?? 0;

        public byte this[int at] => Data[at];

        public static implicit operator byte[](BleValue v) => v.Data;
        public string ToBytesString() => Data.ToHexString();
    }
}
