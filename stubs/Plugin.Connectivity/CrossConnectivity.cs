// Stand-in for the Plugin.Connectivity package: network state fed by the phone stand-in, real TCP reachability probes.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Plugin.Connectivity.Abstractions;

namespace Plugin.Connectivity.Abstractions
{
    public enum ConnectionType { WiFi }

    public class ConnectivityChangedEventArgs : EventArgs
    {
        public bool IsConnected { get; set; }
    }
}

namespace Plugin.Connectivity
{
    public class CrossConnectivity
    {
        public static CrossConnectivity Current { get; } = new CrossConnectivity();

        EventHandler<ConnectivityChangedEventArgs> connectivityChanged;

        public bool IsConnected { get; private set; } = true;

        public IEnumerable<ConnectionType> ConnectionTypes => IsConnected ? new[] { ConnectionType.WiFi } : new ConnectionType[0];

        /// <summary>Like Android's sticky broadcast, a new first handler hears the current state soon after it subscribes.</summary>
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                var first = connectivityChanged == null;
                connectivityChanged += value;
                if (first) Task.Run(() => Raise());
            }
            remove { connectivityChanged -= value; }
        }

        /// <summary>Hook for the phone stand-in: the network goes up or down.</summary>
        public void SetConnected(bool connected)
        {
            IsConnected = connected;
            Raise();
        }

        void Raise() => connectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs { IsConnected = IsConnected });

        /// <summary>
        /// Opens a real TCP connection within msTimeout. A URL gives its host (and its port, when it names one);
        /// IP literals are probed as they are, other names at the ZENNELIX_REMOTE address (default 127.0.0.1:5080).
        /// </summary>
        public async Task<bool> IsRemoteReachable(string host, int port = 80, int msTimeout = 5000)
        {
            if (Uri.TryCreate(host, UriKind.Absolute, out var uri) && uri.Host != "")
            {
                host = uri.Host;
                if (!uri.IsDefaultPort) port = uri.Port;
            }
            if (!IPAddress.TryParse(host, out _))
            {
                var remote = (Environment.GetEnvironmentVariable("ZENNELIX_REMOTE") ?? "127.0.0.1:5080").Split(':');
                host = remote[0];
                port = int.Parse(remote[1]);
            }
            using (var client = new TcpClient())
            {
                try
                {
                    var connect = client.ConnectAsync(host, port);
                    return await Task.WhenAny(connect, Task.Delay(msTimeout)).ConfigureAwait(false) == connect && !connect.IsFaulted && client.Connected;
                }
                catch (SocketException)
                {
                    return false;
                }
            }
        }
    }
}
