// Stand-in for the Plugin.BLE package's radio: the scan finds the boards named in ZENNELIX_BLE_BOARDS, and what
// the app writes to a board's characteristics goes to the board stand-in over TCP (ZENNELIX_BOARD_IP/PORT),
// whose Modbus RTU replies come back as notifications and as the value a read returns.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.BLE.Abstractions.Extensions;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        public static IBluetoothLE Current { get; } = new BluetoothLE();

        class BluetoothLE : IBluetoothLE
        {
            public bool IsAvailable => true;
            public bool IsOn => true;
            public IAdapter Adapter { get; } = new Adapter();
        }
    }

    class Adapter : IAdapter
    {
        readonly List<IDevice> discoveredDevices = new List<IDevice>();
        readonly List<IDevice> connectedDevices = new List<IDevice>();

        public ScanMode ScanMode { get; set; }
        public int ScanTimeout { get; set; } = 10000;
        public event EventHandler<DeviceEventArgs> DeviceDiscovered;
        public event EventHandler ScanTimeoutElapsed;
        public IReadOnlyList<IDevice> DiscoveredDevices => discoveredDevices;
        public IReadOnlyList<IDevice> ConnectedDevices => connectedDevices;

        static IEnumerable<string> BoardNames => (Environment.GetEnvironmentVariable("ZENNELIX_BLE_BOARDS") ?? "BLE 123456;Ble light 123456;Ble lite 123456")
            .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>Every board in range advertises at once, so the scan ends as soon as all are heard.</summary>
        public Task StartScanningForDevicesAsync()
        {
            discoveredDevices.Clear();
            foreach (var name in BoardNames)
            {
                var device = new BoardDevice(name);
                discoveredDevices.Add(device);
                DeviceDiscovered?.Invoke(this, new DeviceEventArgs());
            }
            ScanTimeoutElapsed?.Invoke(this, System.EventArgs.Empty);
            return Task.CompletedTask;
        }

        /// <summary>An already connected board is returned as it is; otherwise a new GATT link is opened.</summary>
        public Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid)
        {
            var device = connectedDevices.FirstOrDefault(d => d.Id == deviceGuid);
            if (device == null)
            {
                var name = BoardNames.FirstOrDefault(n => n.ToDeviceGuid() == deviceGuid)
                    ?? throw new DeviceConnectionException("Device not found: " + deviceGuid);
                device = new BoardDevice(name);
                connectedDevices.Add(device);
            }
            return Task.FromResult(device);
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            connectedDevices.Remove(device);
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// A board. Its last service carries the Modbus link; the characteristics follow the board type the app derives
    /// from the name: Full (read/write/notify at 0 and 1), Lite u-blox ("Ble light": notify 0, read 1, write 2, polled),
    /// Lite Telit ("Ble lite": read/write/notify 0, written in 20-byte chunks).
    /// </summary>
    class BoardDevice : IDevice
    {
        const int NotificationSize = 20;
        readonly List<byte> request = new List<byte>();
        readonly IReadOnlyList<IService> services;

        public BoardDevice(string name)
        {
            Name = name;
            Id = name.ToDeviceGuid();
            const Properties all = Properties.Read | Properties.Write | Properties.Update;
            var upper = name.ToUpperInvariant();
            var properties = upper.StartsWith("BLE LIGHT") ? new[] { Properties.Update, Properties.Read, Properties.Write }
                : upper.StartsWith("BLE LITE") ? new[] { all }
                : new[] { all, all };
            services = new IService[]
            {
                new Service(new[] { new Characteristic(this, Properties.Read) { Value = System.Text.Encoding.ASCII.GetBytes(name) } }),
                new Service(properties.Select(p => new Characteristic(this, p)).ToArray())
            };
        }

        public Guid Id { get; }
        public string Name { get; }

        public Task<IReadOnlyList<IService>> GetServicesAsync() => Task.FromResult(services);

        /// <summary>
        /// Collects written bytes until a whole Modbus request is there (8 bytes, or 9 + byte count for function 16),
        /// sends it to the board stand-in and hands its reply to the data characteristics.
        /// </summary>
        public async Task Received(byte[] data)
        {
            request.AddRange(data);
            while (request.Count >= 2 && (request[1] != 16 || request.Count >= 7) && request.Count >= RequestLength())
            {
                var frame = request.Take(RequestLength()).ToArray();
                request.RemoveRange(0, frame.Length);
                var dataCharacteristics = ((Service)services[services.Count - 1]).Characteristics;
                foreach (var characteristic in dataCharacteristics.Where(c => c.CanRead))
                    characteristic.Value = new byte[0];
                var reply = await Exchange(frame);
                if (reply == null)
                    continue;
                foreach (var characteristic in dataCharacteristics.Where(c => c.CanUpdate))
                    for (int i = 0; i < reply.Length; i += NotificationSize)
                        characteristic.Notify(reply.Skip(i).Take(NotificationSize).ToArray());
                foreach (var characteristic in dataCharacteristics.Where(c => c.CanRead))
                    characteristic.Value = reply;
            }
        }

        int RequestLength() => request[1] == 16 ? 9 + request[6] : 8;

        /// <summary>One request frame in, one reply frame out; null when the board does not answer.</summary>
        static async Task<byte[]> Exchange(byte[] frame)
        {
            try
            {
                using (var client = new TcpClient())
                {
                    await client.ConnectAsync(Environment.GetEnvironmentVariable("ZENNELIX_BOARD_IP") ?? "127.0.0.1",
                        int.Parse(Environment.GetEnvironmentVariable("ZENNELIX_BOARD_PORT") ?? "5555")).ConfigureAwait(false);
                    var stream = client.GetStream();
                    stream.ReadTimeout = 2000;
                    await stream.WriteAsync(frame, 0, frame.Length).ConfigureAwait(false);
                    var reply = new List<byte>();
                    var buffer = new byte[256];
                    while (reply.Count < 3 || reply.Count < ReplyLength(reply))
                    {
                        var read = await Task.Run(() => stream.Read(buffer, 0, buffer.Length)).ConfigureAwait(false);
                        if (read == 0)
                            return null;
                        reply.AddRange(buffer.Take(read));
                    }
                    return reply.ToArray();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Exceptions are 5 bytes, reads 5 + byte count, writes echo 8 bytes.</summary>
        static int ReplyLength(List<byte> reply) => (reply[1] & 0x80) != 0 ? 5 : reply[1] <= 4 ? 5 + reply[2] : 8;
    }

    class Service : IService
    {
        public Service(IReadOnlyList<Characteristic> characteristics) { Characteristics = characteristics; }

        public IReadOnlyList<Characteristic> Characteristics { get; }

        public Task<IReadOnlyList<ICharacteristic>> GetCharacteristicsAsync() => Task.FromResult<IReadOnlyList<ICharacteristic>>(Characteristics);
    }

    [Flags]
    enum Properties { Read = 1, Write = 2, Update = 4 }

    class Characteristic : ICharacteristic
    {
        readonly BoardDevice device;
        readonly Properties properties;
        bool updating;

        public Characteristic(BoardDevice device, Properties properties)
        {
            this.device = device;
            this.properties = properties;
        }

        public bool CanRead => (properties & Properties.Read) != 0;
        public bool CanWrite => (properties & Properties.Write) != 0;
        public bool CanUpdate => (properties & Properties.Update) != 0;
        public byte[] Value { get; set; } = new byte[0];

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        public Task StartUpdatesAsync()
        {
            if (!CanUpdate)
                throw new InvalidOperationException("Characteristic does not support update.");
            updating = true;
            return Task.CompletedTask;
        }

        /// <summary>A notification from the board: heard only once updates have been started.</summary>
        public void Notify(byte[] value)
        {
            if (!updating)
                return;
            Value = value;
            ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
        }

        public async Task<int> WriteAsync(byte[] data)
        {
            if (!CanWrite)
                throw new InvalidOperationException("Characteristic does not support write.");
            await device.Received(data);
            return 0;
        }

        public Task<(byte[] data, int resultCode)> ReadAsync()
        {
            if (!CanRead)
                throw new InvalidOperationException("Characteristic does not support read.");
            return Task.FromResult((Value, 0));
        }
    }
}
