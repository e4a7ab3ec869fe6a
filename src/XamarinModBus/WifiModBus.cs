/*
 * Carries Modbus frames over a TCP socket from Sockets.Plugin, opening a connection for each
 * request in sendReceive and closing it afterwards. The public conn flag marks an exchange in
 * progress, and sendReceive will not start another while it is set. sendReceiveMulti retries
 * sendReceive up to three times with growing waits. sendReceive hands replies whose first two
 * bytes match the request to the base getResponse for CRC checking and stripping. checkConnection
 * and connect each replace client with a new socket and report whether its remote address equals
 * ip.
 */
using Sockets.Plugin;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Zennelix.XamarinModBus
{
    public class WifiModBus : IModBus
    {
        /// <summary>
        /// Null until checkConnection, connect, clean or sendReceive creates one. The first clean
        /// or sendReceive reaches its catch through the failed RemoteAddress access and builds a
        /// new client there.
        /// </summary>
        public TcpSocketClient client;
        string ip;
        int port;
        public bool conn;
        /// <summary>
        /// Counts replies whose first two bytes did not match the request. There is one slot per
        /// retry tier: waits of defTimeout, twice it and three times it.
        /// </summary>
        int[] cont = new int[3];

        public WifiModBus(string ip, int port)
        {
            this.ip = ip;
            this.port = port;
        }

        /// <summary>
        /// Acts only while conn is set; conn is cleared without waiting for DisconnectAsync to
        /// finish.
        /// </summary>
        public override void disconnect()
        {
            if (conn)
            {
                client.WriteStream.Flush();
                client.ReadStream.Flush();
                client.DisconnectAsync();
                conn = false;
            }
        }

        public override void forceDisconnection()
        {
            if (conn)
            {
                client.WriteStream.Flush();
                client.ReadStream.Flush();
                client.DisconnectAsync();
                conn = false;
            }
        }

        /// <summary>
        /// Waits at most 2 seconds for the connect, then compares the socket's remote address with
        /// ip. The new socket stays in client and is disconnected unless disconnect is false.
        /// </summary>
        public override bool checkConnection(bool disconnect = true)
        {
            client = new TcpSocketClient();
            client.ConnectAsync(ip, port).Wait(2000);
            var connected = ip == client.RemoteAddress;
            if (disconnect)
                client.DisconnectAsync();

            return connected;
        }

        /// <summary>
        /// When idle, a client that reports no remote address is connected and disconnected once
        /// just to flush both streams. If that access or connect throws, a new client is made and
        /// the same steps are repeated. During an exchange, the open streams are only flushed.
        /// </summary>
        public override async Task clean()
        {
            if (!conn)
            {
                try
                {
                    if (client.RemoteAddress == null)
                    {
                        await client.ConnectAsync(ip, port);
                        await client.WriteStream.FlushAsync();
                        await client.ReadStream.FlushAsync();
                        await client.DisconnectAsync();
                    }
                }
                catch
                {
                    client = new TcpSocketClient();
                    await client.ConnectAsync(ip, port);
                    await client.WriteStream.FlushAsync();
                    await client.ReadStream.FlushAsync();
                    await client.DisconnectAsync();
                }
            }
            else
            {
                await client.WriteStream.FlushAsync();
                await client.ReadStream.FlushAsync();
            }
        }

        /// <summary>
        /// Tries up to three times, waiting timeout, then 2 × timeout, then 3 × timeout before each
        /// read; with the default that is 450, 900 and 1350 ms. Exceptions, including the
        /// busy-client one, count as failed tries, and null comes back only when all three fail.
        /// </summary>
        protected override async Task<byte[]> sendReceiveMulti(byte[] sender, int lengthResp, int timeout = defTimeout)
        {
            byte[] fromBoardSerial = null;

            try
            {
                fromBoardSerial = await sendReceive(sender, lengthResp, timeout);
            }
            catch
            {
                fromBoardSerial = null;
            }

            if (fromBoardSerial == null)
            {
                try
                {
                    fromBoardSerial = await sendReceive(sender, lengthResp, timeout * 2);
                }
                catch
                {
                    fromBoardSerial = null;
                }
            }

            if (fromBoardSerial == null)
            {
                try
                {
                    fromBoardSerial = await sendReceive(sender, lengthResp, timeout * 3);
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
            // Allocated at the expected length, so a read that returns fewer bytes leaves the rest
            // zero. Those zeros then reach the echo check and the CRC check.
            byte[] fromBoardSerial = new byte[lengthResp];

            // Only one exchange can run at a time. A second caller while conn is set either gets
            // null (reconn) or an exception. conn is set before the first await, so a second caller
            // can't pass here while this one is still connecting.
            if (!conn)
            {
                conn = true;
                try
                {
                    if (client.RemoteAddress == null)
                    {
                        await client.ConnectAsync(ip, port);
                        await client.WriteStream.FlushAsync();
                        await client.ReadStream.FlushAsync();
                        conn = true;
                    }
                }
                catch
                {
                    try
                    {
                        // Reached also when client is null, since RemoteAddress then throws, and
                        // replaces the socket with a new one.
                        client = new TcpSocketClient();
                        await client.ConnectAsync(ip, port);
                        await client.WriteStream.FlushAsync();
                        await client.ReadStream.FlushAsync();
                        client.ReadStream.ReadTimeout = 100;
                        conn = true;
                    }
                    catch
                    {
                        // No connection, no exchange: the next request may try again.
                        conn = false;
                        throw;
                    }
                }

                try
                {
                      // The request is written once per call; the delay below gives the device
                      // time to answer before the read.
                      await client.WriteStream.WriteAsync(sender, 0, sender.Length);
                      await client.ReadStream.FlushAsync();

                    // wait for the response (1 second timeout)
                    client.ReadStream.ReadTimeout = 1000;
                    



                    if (timeout > 0)
                    {
                        // A timeout of zero or less reads at once.
                        await Task.Delay(timeout);
                    }
                  

                    // The read is cancelled after 1 second, and a cancelled or failed read is
                    // swallowed, leaving whatever bytes arrived in the buffer.
                    using (CancellationTokenSource timeoutCancellationTokenSource = new CancellationTokenSource(1000))
                    {
                        try
                        {
                           await client.ReadStream.ReadAsync(fromBoardSerial, 0, fromBoardSerial.Length, timeoutCancellationTokenSource.Token);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // The socket is closed after every exchange and conn is cleared, so the next
                    // request reconnects, also when the link dropped or ip is a host name.
                    if (client != null)
                    {
                        await client.WriteStream.FlushAsync();
                        await client.ReadStream.FlushAsync();
                        await client.DisconnectAsync();
                        conn = false;
                    }
                }

                try
                {
                    // A reply counts only when its slave address and function code echo the
                    // request. Otherwise the tier counter is bumped, the call waits timeout again
                    // and returns null, so sendReceiveMulti moves to its next try.
                    if (fromBoardSerial[0] == sender[0] && fromBoardSerial[1] == sender[1])
                    {
                        return getResponse(fromBoardSerial);
                    }
                    else
                    {
                        // Only the three default tiers are counted. With timeout 900, cont[1]
                        // grows, while a custom timeout such as 500 matches no case.
                        switch (timeout)
                        {
                            case defTimeout:
                                cont[0] += 1;
                                break;
                            case defTimeout * 2:
                                cont[1] += 1;
                                break;
                            case defTimeout * 3:
                                cont[2] += 1;
                                break;
                        }

                        await Task.Delay(timeout);
                        return null;
                    }
                }
                catch (Exception y)
                {
                    throw y;
                }
            }
            else
            {
                // With reconn, a busy call drops the connection if it reports the configured ip,
                // clears conn, and returns null either way. Without reconn the caller gets an
                // exception, which sendReceiveMulti treats as a failed try.
                if (reconn)
                {
                    if (conn && ip == client.RemoteAddress)
                    {
                        client.DisconnectAsync();
                        conn = false;
                    }
                    return null;
                }
                else
                    throw new Exception("Busy client");
            }
        }

        /// <summary>
        /// Yields every start index where pattern occurs in source, overlapping matches included;
        /// an empty pattern matches at every index.
        /// </summary>
        private IEnumerable<int> PatternAt(byte[] source, byte[] pattern)
        {
            for (int i = 0; i < source.Length; i++)
            {
                if (source.Skip(i).Take(pattern.Length).SequenceEqual(pattern))
                {
                    yield return i;
                }
            }
        }

        /// <summary>
        /// Formats bytes as decimal array-initializer text; for example, {1, 2} gives "new byte[] {
        /// 1, 2, }".
        /// </summary>
        private string PrintByteArray(byte[] bytes)
        {
            var sb = new System.Text.StringBuilder("new byte[] { ");
            foreach (var b in bytes)
            {
                sb.Append(b.ToString() + ", ");
            }
            sb.Append("}");
            return sb.ToString();
        }

        /// <summary>
        /// Reads the current client, which checkConnection, connect and the reconnect paths can
        /// replace.
        /// </summary>
        public override string getRemoteAddress()
        {
            return client.RemoteAddress;
        }

        /// <summary>
        /// Works like checkConnection without the disconnect: the socket stays open in client after
        /// a wait of at most 2 seconds. conn is not set here.
        /// </summary>
        public override async Task<bool> connect()
        {
            client = new TcpSocketClient();
            client.ConnectAsync(ip, port).Wait(2000);
            var connected = ip == client.RemoteAddress;

            return connected;
        }
    }
}
