/*
 * Thin adapter exposing a System.Net.Sockets.NetworkStream through INetworkStream. Every member
 * forwards straight to the wrapped stream, with no buffering or state of its own. The class name
 * matches the framework type, so the field uses the fully qualified name.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace TortaNex.Core.Network
{
    internal sealed class NetworkStream : IDisposable, INetworkStream
    {
        private readonly System.Net.Sockets.NetworkStream _networkStream;

        public bool CanRead => _networkStream.CanRead;
        public bool DataAvailable => _networkStream.DataAvailable;

        public NetworkStream(System.Net.Sockets.NetworkStream networkStream)
        {
            _networkStream = networkStream;
        }

        /// <summary>
        /// The result is the number of bytes actually read, which can be less than count. A result
        /// of 0 means the remote side has closed.
        /// </summary>
        public Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            return _networkStream.ReadAsync(buffer, offset, count, cancellationToken);
        }

        public Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
        {
            return _networkStream.WriteAsync(buffer, offset, count, cancellationToken);
        }

        public Task FlushAsync(CancellationToken cancellationToken)
        {
            return _networkStream.FlushAsync(cancellationToken);
        }

        /// <summary>
        /// Close and Dispose both end up releasing the wrapped stream. Either one makes later reads
        /// and writes fail.
        /// </summary>
        public void Close()
        {
            _networkStream.Close();
        }

        public void Dispose()
        {
            _networkStream.Dispose();
        }
    }
}
