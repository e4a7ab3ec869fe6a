/*
 * Builds Modbus RTU request frames, appends the CRC from ModBusUtility, and turns replies into
 * bytes, text or integers. Subclasses supply the transport through the abstract connection and
 * send/receive methods, and the helpers here only frame, send and decode. Each read helper sends
 * the first six request bytes plus two CRC bytes and expects full[5] * 2 + 5 reply bytes. The
 * transport passes each reply through getResponse, which checks its CRC and strips the frame bytes
 * before the helper decodes the data.
 */
using Sockets.Plugin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Zennelix.XamarinModBus
{
    public abstract class IModBus
    {
        /// <summary>
        /// Default wait in milliseconds before a reply is read; the Wi-Fi transport also uses its
        /// multiples to choose which retry counter to bump.
        /// </summary>
        protected const int defTimeout = 450;

        public abstract Task clean();
        public abstract void forceDisconnection();
        public abstract void disconnect();
        public abstract Task<bool> connect();
        public abstract bool checkConnection(bool disconnect = true);
        protected abstract Task<byte[]> sendReceiveMulti(byte[] sender, int lengthResp, int timeout = defTimeout);
        protected abstract Task<byte[]> sendReceive(byte[] sender, int lengthResp, int timeout = defTimeout, bool reconn = false);
        public abstract string getRemoteAddress();

        /// <summary>
        /// Goes through sendCommandReadWord with its defaults, so any transport failure there
        /// already arrives here as null.
        /// </summary>
        public async Task<string> sendCommandReadAsciiToString(byte[] senderData)
        {
            var response = await sendCommandReadWord(senderData);

            // No reply (null) gives no text.
            return response == null ? null : System.Text.Encoding.UTF8.GetString(response, 0, response.Length);
        }

        /// <summary>
        /// Only the first six bytes of senderData go into the frame, and fewer than six throws
        /// before anything is sent. The expected length follows the Modbus RTU read reply: address,
        /// function, byte count, two bytes per register and two CRC bytes. With full[5] = 2 that is
        /// 9 bytes. Any transport exception is swallowed and gives null.
        /// </summary>
        public async Task<byte[]> sendCommandReadWord(byte[] senderData, int timeout = defTimeout, bool multi = true, bool reconn = false)
        {
            var crc = ModBusUtility.CalculateCrc(senderData);
            var full = new byte[] { senderData[0], senderData[1], senderData[2], senderData[3], senderData[4], senderData[5], crc[0], crc[1] };

            byte[] fromBoardSerial = null;

            try
            {
                // multi picks the three-try path; reconn only reaches the single-attempt path.
                if (multi)
                    fromBoardSerial = await sendReceiveMulti(full, full[5] * 2 + 5, timeout);
                else
                    fromBoardSerial = await sendReceive(full, full[5] * 2 + 5, timeout, reconn);
            }
            catch
            {

            }

            return fromBoardSerial;
        }

        /// <summary>
        /// Reversing the stripped data and reading it with BitConverter gives the big-endian
        /// register value on a little-endian platform. For example, data {0x01, 0x2C} becomes
        /// {0x2C, 0x01} and reads as 300.
        /// </summary>
        public async Task<short> sendCommandReadInt16(byte[] senderData)
        {
            var crc = ModBusUtility.CalculateCrc(senderData);
            var full = new byte[] { senderData[0], senderData[1], senderData[2], senderData[3], senderData[4], senderData[5], crc[0], crc[1] };
            byte[] fromBoardSerial = null;

            try
            {
                fromBoardSerial = await sendReceiveMulti(full, full[5] * 2 + 5);
            }
            catch
            {
                fromBoardSerial = null;
            }

            // The whole array is reversed, so with more than two data bytes the value comes from
            // the last two.
            Array.Reverse(fromBoardSerial);

            return BitConverter.ToInt16(fromBoardSerial, 0);
        }

        /// <summary>
        /// Framed like the 16-bit read, but exceptions reach the caller. With two registers the
        /// data {a, b, c, d} is reversed to {d, c, b, a}, which on a little-endian platform reads
        /// as the big-endian value a b c d.
        /// </summary>
        public async Task<int> sendCommandReadInt32(byte[] senderData)
        {
            var crc = ModBusUtility.CalculateCrc(senderData);
            var full = new byte[] { senderData[0], senderData[1], senderData[2], senderData[3], senderData[4], senderData[5], crc[0], crc[1] };
            byte[] fromBoardSerial = null;

            try
            {
                fromBoardSerial = await sendReceiveMulti(full, full[5] * 2 + 5);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            Array.Reverse(fromBoardSerial);

            return BitConverter.ToInt32(fromBoardSerial, 0);
        }

        /// <summary>
        /// Unlike the reads, the whole senderData is framed, and a fixed 8-byte reply is expected,
        /// the size of a Modbus single-write echo.
        /// </summary>
        public async Task<short> sendCommandWriteInt16(byte[] senderData)
        {
            var crc = ModBusUtility.CalculateCrc(senderData);

            List<byte> list = new List<byte>();
            list.AddRange(senderData);
            list.Add(crc[0]);
            list.Add(crc[1]);

            byte[] fromBoardSerial = null;

            try
            {
                fromBoardSerial = await sendReceiveMulti(list.ToArray(), 8);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            // getResponse keeps reply bytes 3 to 5, so after the reversal the result is reply byte
            // 4 * 256 + byte 5 on a little-endian platform.
            Array.Reverse(fromBoardSerial);

            return BitConverter.ToInt16(fromBoardSerial, 0);
        }

        /// <summary>
        /// The CRC covers the header and payload together, so the payload is appended first. A
        /// failed exchange returns null; a reply is decoded as in sendCommandWriteInt16.
        /// </summary>
        public async Task<short?> sendCommandWriteASCIIString(byte[] senderData, byte[] dataToWriting)
        {
            List<byte> list = new List<byte>();
            for (var i = 0; i < senderData.Length; i++)
                list.Add(senderData[i]);
            for (var i = 0; i < dataToWriting.Length; i++)
                list.Add(dataToWriting[i]);

            var crc = ModBusUtility.CalculateCrc(list.ToArray());            
            list.Add(crc[0]);
            list.Add(crc[1]);

            byte[] fromBoardSerial = null;

            try
            {
                fromBoardSerial = await sendReceiveMulti(list.ToArray(), 8);
            }
            catch
            {

            }

            if (fromBoardSerial != null)
            {
                Array.Reverse(fromBoardSerial);
                return BitConverter.ToInt16(fromBoardSerial, 0);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The CRC of ModBusUtility.prepareBytesForCheckSum of the reply must equal the reply's
        /// last two bytes, or null is returned. On a match, the first three bytes and the two CRC
        /// bytes are dropped, so a 9-byte reply yields 4 data bytes.
        /// </summary>
        public byte[] getResponse(byte[] fromBoardSerial)
        {
            try
            {
                byte[] crc = ModBusUtility.CalculateCrc(ModBusUtility.prepareBytesForCheckSum(fromBoardSerial));

                if (crc[0] == fromBoardSerial[fromBoardSerial.Length - 2] && crc[1] == fromBoardSerial[fromBoardSerial.Length - 1])
                {
                    List<byte> data = new List<byte>();
                    for (int i = 0; i < fromBoardSerial.Length; i++)
                    {
                        if (i > 2 && i < fromBoardSerial.Length - 2)
                            data.Add(fromBoardSerial[i]);
                    }
                    return data.ToArray();
                }
                else
                    return null;
            }
            catch (Exception x)
            {
                throw x;
            }
        }

    }
}
