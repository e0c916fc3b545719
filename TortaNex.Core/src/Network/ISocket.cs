using System.Net;
using System.Net.Sockets;

namespace TortaNex.Core.Network
{
    /// <summary>
    /// SetSocketOption takes only a bool, so it fits on/off options such as ReuseAddress but not
    /// options that need an integer value.
    /// </summary>
    public interface ISocket
    {
        /// <summary>
        /// Gets the remote endpoint.
        /// </summary>
        EndPoint RemoteEndPoint { get; }

        /// <summary>
        /// Sets the reuse address socket option.
        /// </summary>
        /// <param name="socketOptionLevel">One of the <see cref="SocketOptionLevel"/> values.</param>
        /// <param name="socketOptionName">One of the <see cref="SocketOptionName"/> values.</param>
        /// <param name="optionValue">The socket option value.</param>
        void SetSocketOption(SocketOptionLevel socketOptionLevel, SocketOptionName socketOptionName, bool optionValue);
    }
}
