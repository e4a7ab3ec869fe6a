using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Zennelix.BLEUtil;

namespace Zennelix.XamarinModBus
{
    /// <summary>
    /// Bluetooth transport over BluetoothConnect. Unlike WifiModBus the link stays open between
    /// requests: only disconnect drops it. The exchange gate lets one exchange run at a time.
    /// </summary>
    public class BleModBus : IModBus
    {
        BluetoothConnect bluetoothConnect = new BluetoothConnect();
        Guid deviceId;
        BLEBoardType boardType;
        bool connected;
        readonly SemaphoreSlim exchange = new SemaphoreSlim(1, 1);

        /// <summary>
        /// No device yet: a placeholder until a board is picked from the scan.
        /// </summary>
        public BleModBus()
        {
        }

        public BleModBus(Guid deviceId, BLEBoardType boardType)
        {
            this.deviceId = deviceId;
            this.boardType = boardType;
        }

        public override async Task<bool> connect()
        {
            connected = await bluetoothConnect.ConnectToDeviceUUIDAsync(deviceId, boardType);
            return connected;
        }

        public override void disconnect()
        {
            bluetoothConnect.Disconnect();
            connected = false;
        }

        /// <summary>
        /// Unlike WifiModBus nothing is dropped: the pages opened from the menu keep using this
        /// link, and the page being left calls this while the next page's first exchange may
        /// already be waiting for its reply, which clearing the buffer would lose.
        /// </summary>
        public override void forceDisconnection()
        {
        }

        public override bool checkConnection(bool disconnect = true)
        {
            return connected;
        }

        public override Task clean()
        {
            bluetoothConnect.response.Clear();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Up to three attempts, waiting timeout, 2x and 3x for the reply, as WifiModBus does.
        /// </summary>
        protected override async Task<byte[]> sendReceiveMulti(byte[] sender, int lengthResp, int timeout = defTimeout)
        {
            byte[] fromBoardSerial = null;

            for (int i = 1; i <= 3 && fromBoardSerial == null; i++)
            {
                try
                {
                    fromBoardSerial = await sendReceive(sender, lengthResp, timeout * i);
                }
                catch
                {
                    fromBoardSerial = null;
                }
            }

            return fromBoardSerial;
        }

        protected override async Task<byte[]> sendReceive(byte[] sender, int lengthResp, int timeout = defTimeout, bool reconn = false)
        {
            // The pages share this link, so an exchange waits for the running one to end within
            // its own timeout; past it the caller gets null (reconn) or an exception.
            if (!await exchange.WaitAsync(timeout))
            {
                if (reconn)
                    return null;
                else
                    throw new Exception("Busy client");
            }

            try
            {
                bluetoothConnect.response.Clear();
                await bluetoothConnect.ToWrite(sender, boardType);

                // Full and Telit boards notify the reply into response; LiteUBlox boards are read
                // back from their read characteristic. The wait ends with a whole reply or after timeout.
                byte[] fromBoardSerial;
                DateTime fine = DateTime.Now.AddMilliseconds(timeout);
                do
                {
                    await Task.Delay(20);
                    fromBoardSerial = boardType == BLEBoardType.LiteUBlox ? await bluetoothConnect.ToRead() : bluetoothConnect.response.ToArray();
                }
                while (fromBoardSerial.Length < lengthResp && DateTime.Now < fine);

                // The reply must echo the request's address and function bytes before its CRC is checked.
                if (fromBoardSerial.Length >= lengthResp && fromBoardSerial[0] == sender[0] && fromBoardSerial[1] == sender[1])
                    return getResponse(fromBoardSerial.Take(lengthResp).ToArray());
                else
                    return null;
            }
            finally
            {
                exchange.Release();
            }
        }

        /// <summary>
        /// The device id: never equal to App.IP, so App.OnResume does not take a BLE link for the
        /// machine's Wi-Fi.
        /// </summary>
        public override string getRemoteAddress()
        {
            return deviceId.ToString();
        }
    }
}
