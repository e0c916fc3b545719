/*
 * Checks the library's TcpClient against a loopback TcpListener on a port the system chooses. The
 * client connects and reports the listener's endpoint as its remote end. It returns the same
 * stream object from each GetStream call and carries bytes in both directions.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace LineView.Tests.TortaNex
{
    public class NetworkTests
    {
        [Fact]
        public async Task TcpClientTalksToLoopbackListener()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            try
            {
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                // The accept is started before ConnectAsync and awaited after it, so neither side
                // blocks waiting for the other.
                var accept = listener.AcceptTcpClientAsync();
                using var client = new global::TortaNex.Core.Network.TcpClient();
                await client.ConnectAsync(IPAddress.Loopback, port);
                using var server = await accept;

                Assert.True(client.Connected);
                Assert.Equal(new IPEndPoint(IPAddress.Loopback, port), client.Client.RemoteEndPoint);
                Assert.Same(client.GetStream(), client.GetStream());

                await client.GetStream().WriteAsync(new byte[] { 1, 2, 3 }, 0, 3, CancellationToken.None);
                await client.GetStream().FlushAsync(CancellationToken.None);
                var buffer = new byte[3];
                // Three bytes written and flushed in one call are expected to arrive in a single
                // read, which the buffer assertion below relies on.
                var read = await server.GetStream().ReadAsync(buffer, 0, 3);
                Assert.Equal(new byte[] { 1, 2, 3 }, buffer);

                await server.GetStream().WriteAsync(new byte[] { 9 }, 0, 1);
                var back = new byte[1];
                Assert.Equal(1, await client.GetStream().ReadAsync(back, 0, 1, CancellationToken.None));
                Assert.Equal(9, back[0]);
            }
            finally
            {
                // The listener is stopped in finally, so the port is released even when an
                // assertion fails.
                listener.Stop();
            }
        }
    }
}
