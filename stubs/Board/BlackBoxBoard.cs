// Stand-in for the machine's black-box board (a device): a Modbus RTU slave reached over raw TCP, frames without
// MBAP header and with the CRC16 last, as the app's WifiModBus and the Plugin.BLE stand-in send them. It answers
// FC03 reads, FC06 writes (echo) and FC16 writes (8-byte reply) from a bank of holding registers laid out as the
// app's BufferData addresses them. The bank lives as long as the object.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Board
{
    public class BlackBoxBoard
    {
        // Register addresses (BufferData's map). ASCII fields hold two characters a register, high byte first.
        public const int NumeroMatricola = 0, KeyRFID = 2, StatoRFID = 4, StatoConnessione = 5, Accelerometro = 6,
            Debug = 10, Telemetria = 20, PasswordWIFI = 40, APN_URL = 50, APN_USER = 70, APN_PWD = 80, ICCID = 90,
            WifiSSID1 = 100, WifiSSIDStep = 40;

        public ushort[] Registers { get; } = new ushort[300];
        public TextWriter Log { get; set; }
        /// <summary>How many reads have covered the telemetry block so far.</summary>
        public int TelemetryReads => lettureTelemetria;

        readonly object bankLock = new object();
        readonly DateTime avvio = DateTime.Now;
        readonly List<TcpClient> clients = new List<TcpClient>();
        TcpListener listener;
        int lettureTelemetria;

        public BlackBoxBoard(int serial = 123456)
        {
            SetWords(NumeroMatricola, (ushort)(serial >> 16), (ushort)serial);
            SetWords(KeyRFID, 0x000F, 0x1206);                  // RFID key 987654
            SetWords(StatoRFID, 1);                             // RFID enabled
            SetWords(StatoConnessione, 1);
            SetWords(Accelerometro, 5, 3, 3, 7);                // general, X, Y, Z
            SetWords(Debug, 0, 18, 1, 0, 0, 42, 7, 3);          // HitCounter, CsqGsm, StateGsm, MinPeriodic, SecPeriodic, NumPeriodic, NumCharge, NumBeacon
            // Telemetry, 16-bit words high byte first (x0.1): 0 battery 24.5 V, 2 traction current 10.0-11.9 A, 4 traction
            // voltage 24.0 V, 6 vacuum current 8.5 A, 8 brushes 4.2 A, 10 speed 5.5 km/h; byte 12 pedal 60 %.
            // Flag bytes: lamps 19, 21, 23; relays 25; IN1 29, uARM 30, INS 31.
            SetWords(Telemetria, 245, 100, 240, 85, 42, 55, 60 << 8, 0, 0, 0x0005, 0x0002, 0x0001, 0x0003, 0, 0x0001, 0x0004);
            SetAscii(PasswordWIFI, "board1234", 10);
            SetAscii(APN_URL, "web.example.com", 40);
            SetAscii(APN_USER, "zennelix", 20);
            SetAscii(APN_PWD, "sim12345", 20);
            SetAscii(ICCID, "8939010000123456789", 20);
        }

        /// <summary>Listens on 127.0.0.1:port (0 picks a free port) and returns the port bound.</summary>
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            _ = AcceptLoop();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop()
        {
            listener?.Stop();
            lock (clients)
                clients.ForEach(c => c.Dispose());
        }

        public void SetWords(int address, params ushort[] values)
        {
            lock (bankLock)
                values.CopyTo(Registers, address);
        }

        public void SetAscii(int address, string testo, int length)
        {
            var bytes = new byte[length];
            Encoding.ASCII.GetBytes(testo).Take(length).ToArray().CopyTo(bytes, 0);
            for (int i = 0; i < length / 2; i++)
                SetWords(address + i, (ushort)(bytes[2 * i] << 8 | bytes[2 * i + 1]));
        }

        /// <summary>The text held from address on, up to length bytes or the first NUL.</summary>
        public string ReadAscii(int address, int length)
        {
            lock (bankLock)
            {
                var bytes = Enumerable.Range(0, length).Select(i => (byte)(i % 2 == 0 ? Registers[address + i / 2] >> 8 : Registers[address + i / 2] & 0xFF));
                return Encoding.ASCII.GetString(bytes.TakeWhile(b => b != 0).ToArray());
            }
        }

        async Task AcceptLoop()
        {
            try
            {
                while (true)
                {
                    var client = await listener.AcceptTcpClientAsync();
                    lock (clients)
                        clients.Add(client);
                    _ = Serve(client);
                }
            }
            catch (Exception) { }   // the listener was stopped
        }

        /// <summary>One connection may carry several frames, possibly split across packets (BLE chunks).</summary>
        async Task Serve(TcpClient client)
        {
            var buffer = new List<byte>();
            var chunk = new byte[512];
            try
            {
                var stream = client.GetStream();
                int n;
                while ((n = await stream.ReadAsync(chunk, 0, chunk.Length)) > 0)
                {
                    buffer.AddRange(chunk.Take(n));
                    while (buffer.Count >= FrameLength(buffer))
                    {
                        var frame = buffer.GetRange(0, FrameLength(buffer)).ToArray();
                        buffer.RemoveRange(0, frame.Length);
                        var reply = Answer(frame);
                        if (reply == null)
                            buffer.Clear();         // bad CRC: drop what is left, as the line is out of step
                        else
                            await stream.WriteAsync(reply, 0, reply.Length);
                    }
                }
            }
            catch (Exception) { }   // the client went away or the board was stopped
            finally
            {
                lock (clients)
                    clients.Remove(client);
                client.Dispose();
            }
        }

        static int FrameLength(List<byte> buffer)
        {
            if (buffer.Count < 2 || (buffer[1] == 0x10 && buffer.Count < 7))
                return int.MaxValue;
            return buffer[1] == 0x10 ? 9 + buffer[6] : 8;
        }

        byte[] Answer(byte[] frame)
        {
            var crc = Crc(frame.Take(frame.Length - 2));
            if (crc[0] != frame[frame.Length - 2] || crc[1] != frame[frame.Length - 1])
                return null;
            int address = frame[2] << 8 | frame[3], value = frame[4] << 8 | frame[5];

            lock (bankLock)
            {
                switch (frame[1])
                {
                    case 0x03:
                        if (value < 1 || value > 125 || address + value > Registers.Length)
                            return Error(frame, 2);
                        Tick(address, value);
                        var reply = new List<byte> { frame[0], 0x03, (byte)(value * 2) };
                        for (int i = 0; i < value; i++)
                            reply.AddRange(new[] { (byte)(Registers[address + i] >> 8), (byte)Registers[address + i] });
                        return WithCrc(reply);
                    case 0x06:
                        if (address >= Registers.Length)
                            return Error(frame, 2);
                        Registers[address] = (ushort)value;
                        Log?.WriteLine($"WRITE {address} = {value}");
                        return WithCrc(frame.Take(6));
                    case 0x10:
                        if (address + value > Registers.Length || frame[6] != value * 2)
                            return Error(frame, 2);
                        for (int i = 0; i < value; i++)
                            Registers[address + i] = (ushort)(frame[7 + 2 * i] << 8 | frame[8 + 2 * i]);
                        Log?.WriteLine($"WRITE {address}..{address + value - 1}");
                        return WithCrc(frame.Take(6));
                    default:
                        return Error(frame, 1);
                }
            }
        }

        /// <summary>Counters that move between reads: HitCounter counts debug reads, the periodic time is the
        /// board's uptime, and the telemetry current swings between 100 and 119.</summary>
        void Tick(int address, int count)
        {
            if (address <= Debug && Debug < address + count)
            {
                var uptime = DateTime.Now - avvio;
                Registers[Debug]++;
                Registers[Debug + 3] = (ushort)uptime.TotalMinutes;
                Registers[Debug + 4] = (ushort)uptime.Seconds;
            }
            if (address <= Telemetria + 1 && Telemetria + 1 < address + count)
                Registers[Telemetria + 1] = (ushort)(100 + lettureTelemetria++ % 20);
        }

        static byte[] Error(byte[] frame, byte code) => WithCrc(new[] { frame[0], (byte)(frame[1] | 0x80), code });

        static byte[] WithCrc(IEnumerable<byte> data) => data.Concat(Crc(data)).ToArray();

        /// <summary>Modbus RTU CRC16 (start 0xFFFF, polynomial 0xA001), low byte first.</summary>
        static byte[] Crc(IEnumerable<byte> data)
        {
            ushort crc = 0xFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int i = 0; i < 8; i++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            return new[] { (byte)crc, (byte)(crc >> 8) };
        }
    }
}
