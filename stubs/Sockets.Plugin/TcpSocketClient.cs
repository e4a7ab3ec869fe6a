// Stand-in for the Sockets.Plugin package's TcpSocketClient: a real TCP client over System.Net.Sockets.
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Sockets.Plugin
{
    /// <summary>
    /// Wraps a System.Net.Sockets TcpClient: ConnectAsync opens the connection, and one
    /// NetworkStream serves as both the read and the write stream.
    /// </summary>
    public class TcpSocketClient
    {
        TcpClient tcpClient;
        NetworkStream stream;

        /// <summary>The connected remote IP as a string; null while not connected.</summary>
        public string RemoteAddress
        {
            get
            {
                if (tcpClient == null || !tcpClient.Connected) return null;
                var address = ((IPEndPoint)tcpClient.Client.RemoteEndPoint).Address;
                return (address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address).ToString();
            }
        }

        public Stream ReadStream => stream;

        public Stream WriteStream => stream;

        public async Task ConnectAsync(string address, int port)
        {
            tcpClient = new TcpClient();
            await tcpClient.ConnectAsync(address, port).ConfigureAwait(false);
            stream = tcpClient.GetStream();
        }

        public Task DisconnectAsync()
        {
            tcpClient?.Dispose();
            tcpClient = null;
            return Task.CompletedTask;
        }
    }
}
