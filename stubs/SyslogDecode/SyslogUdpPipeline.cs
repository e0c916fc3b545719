// Stand-in for SyslogDecode, which is not served here: only the members LineView calls.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using SyslogDecode.Parsing;

namespace SyslogDecode.Udp
{
    /// <summary>
    /// Receives syslog datagrams on the given address and port and hands each one to
    /// StreamParser, whose ItemProcessed event runs on the receiving thread.
    /// </summary>
    public class SyslogUdpPipeline : IDisposable
    {
        private readonly UdpClient _udpClient;
        private Thread _thread;

        public SyslogUdpPipeline(IPAddress address, int port)
        {
            _udpClient = new UdpClient(new IPEndPoint(address, port));
        }

        public SyslogStreamParser StreamParser { get; } = new SyslogStreamParser();

        public void Start()
        {
            _thread = new Thread(ReceiveLoop) { IsBackground = true, Name = "SyslogUdpPipeline" };
            _thread.Start();
        }

        public void Stop()
        {
            _udpClient.Close();
            _thread?.Join(1000);
        }

        public void Dispose()
        {
            _udpClient.Close();
        }

        private void ReceiveLoop()
        {
            var remote = new IPEndPoint(IPAddress.Any, 0);
            while (true)
            {
                byte[] data;
                try
                {
                    data = _udpClient.Receive(ref remote);
                }
                catch (SocketException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                StreamParser.Process(Encoding.UTF8.GetString(data));
            }
        }
    }
}
