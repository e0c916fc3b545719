/*
 * Adapter exposing a System.Net.Sockets.TcpClient through ITcpClient. The constructor either wraps
 * a supplied client or creates an unconnected one, and wraps its underlying socket as Client.
 * GetStream creates its stream wrapper on first use and returns that same wrapper afterwards.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace TortaNex.Core.Network
{
    public sealed class TcpClient : IDisposable, ITcpClient
    {
        private readonly System.Net.Sockets.TcpClient _tcpClient;
        private INetworkStream _networkStream;

        public ISocket Client { get; }

        public bool Connected => _tcpClient.Connected;

        public Task ConnectAsync(IPAddress address, int port)
        {
            return _tcpClient.ConnectAsync(address, port);
        }

        /// <summary>
        /// With no argument, a fresh client is created that must be connected through ConnectAsync
        /// before GetStream is called.
        /// </summary>
        public TcpClient(System.Net.Sockets.TcpClient client = null)
        {
            if (client == null)
            {
                client = new System.Net.Sockets.TcpClient();
            }

            _tcpClient = client;
            // Wraps the socket object the client holds at construction time; the wrapper is not
            // refreshed later.
            Client = new Socket(_tcpClient.Client);
        }

        public INetworkStream GetStream()
        {
            // Created on the first call and cached, so later calls share one wrapper. The
            // framework's GetStream throws InvalidOperationException when the client is not
            // connected.
            return _networkStream ?? (_networkStream = new NetworkStream(_tcpClient.GetStream()));
        }

        public void Close()
        {
            _tcpClient.Close();
        }

        /// <summary>
        /// Releases the underlying client, which also closes its stream.
        /// </summary>
        public void Dispose()
        {
            _tcpClient.Dispose();
        }
    }
}
