/*
 * Minimal adapter exposing a System.Net.Sockets.Socket through ISocket, covering only the remote
 * endpoint and boolean socket options.
 */
using System.Net;
using System.Net.Sockets;

namespace TortaNex.Core.Network
{
    internal sealed class Socket : ISocket
    {
        private readonly System.Net.Sockets.Socket _socket;

        /// <summary>
        /// Read from the wrapped socket on every access, so it reflects the current connection
        /// state.
        /// </summary>
        public EndPoint RemoteEndPoint => _socket.RemoteEndPoint;

        public Socket(System.Net.Sockets.Socket socket)
        {
            _socket = socket;
        }

        public void SetSocketOption(SocketOptionLevel socketOptionLevel, SocketOptionName socketOptionName, bool optionValue)
        {
            _socket.SetSocketOption(socketOptionLevel, socketOptionName, optionValue);
        }
    }
}
