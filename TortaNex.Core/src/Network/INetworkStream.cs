using System;
using System.Threading;
using System.Threading.Tasks;

namespace TortaNex.Core.Network
{
    /// <summary>
    /// The network stream calls that TcpClient hands out, so they can be mocked.
    /// </summary>
    public interface INetworkStream : IDisposable
    {
        bool CanRead { get; }
        bool DataAvailable { get; }
        Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken);
        Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken cancellationToken);
        Task FlushAsync(CancellationToken cancellationToken);
        void Close();
    }
}
