using System;
using System.Net;
using System.Threading.Tasks;

namespace TortaNex.Core.Network
{
    /// <summary>
    /// The TCP client calls, so they can be mocked.
    /// </summary>
    public interface ITcpClient : IDisposable
    {
        ISocket Client { get; }
        bool Connected { get; }
        Task ConnectAsync(IPAddress address, int port);
        INetworkStream GetStream();
        void Close();
    }
}
