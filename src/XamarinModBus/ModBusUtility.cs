using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Zennelix.XamarinModBus
{
    /// <summary>
    /// Byte helpers for the Modbus RTU frames: the CRC16 that closes every frame and the fixed-width
    /// data the board's registers hold (two bytes per register, high byte first).
    /// </summary>
    public static class ModBusUtility
    {
        /// <summary>
        /// Modbus RTU CRC16 (start 0xFFFF, polynomial 0xA001) over the whole array, returned low
        /// byte first as it is sent on the wire.
        /// </summary>
        public static byte[] CalculateCrc(byte[] data)
        {
            ushort crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return new byte[] { (byte)(crc & 0xFF), (byte)(crc >> 8) };
        }

        /// <summary>
        /// The reply without its last two bytes, the CRC that getResponse compares.
        /// </summary>
        public static byte[] prepareBytesForCheckSum(byte[] fromBoardSerial)
        {
            return fromBoardSerial.Take(fromBoardSerial.Length - 2).ToArray();
        }

        /// <summary>
        /// Exactly len ASCII bytes: the text cut to len, the rest filled with 0x00; a null text
        /// gives len zero bytes.
        /// </summary>
        public static List<byte> GetBytesAsciiFromString(string testo, int len)
        {
            List<byte> data = Encoding.ASCII.GetBytes(testo ?? string.Empty).Take(len).ToList();
            while (data.Count < len)
                data.Add(0x00);
            return data;
        }

        /// <summary>
        /// The value as one register: high byte first.
        /// </summary>
        public static byte[] GetBytesFromInt(short valore)
        {
            return new byte[] { (byte)(valore >> 8), (byte)(valore & 0xFF) };
        }
    }
}
