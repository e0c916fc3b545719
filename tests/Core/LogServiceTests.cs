/*
 * Checks LogService routing. A record reaches the app log at the mapped log4net level, and
 * subscribers see only entries that pass the level and category filters. Syslog datagrams on UDP
 * port 514 go to the app log or the system log depending on their host. The test uses a fresh
 * log4net repository named by a GUID, and MemoryAppender instances capture the events.
 * Log.Initialize installs the service globally; the finally block stops the syslog pipeline and
 * resets Log to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Repository.Hierarchy;
using Prism.Events;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Services;
using Xunit;

namespace LineView.Tests.Core
{
    [Collection("Core")]
    public class LogServiceTests
    {
        /// <summary>
        /// Attaches a MemoryAppender directly to the named logger, so events can be read back
        /// without any log4net configuration file.
        /// </summary>
        private static (ILog, MemoryAppender) Logger(string repository, string name)
        {
            var appender = new MemoryAppender();
            ILog log = LogManager.GetLogger(repository, name);
            ((Logger)log.Logger).AddAppender(appender);
            return (log, appender);
        }

        [Fact]
        public void RecordsAndSyslogDatagramsReachTheirLogs()
        {
            string repository = Guid.NewGuid().ToString("N");
            // The repository is marked configured although no configuration was loaded.
            LogManager.CreateRepository(repository).Configured = true;
            var (appLog, app) = Logger(repository, "app");
            var (systemLog, system) = Logger(repository, "system");
            var service = new LogService(appLog, systemLog, new EventAggregator());
            Log.Initialize(service);
            try
            {
                Log.Record(Log.LineViewLogLevel.WARNING, Log.LineViewLogCategory.NETWORK, "hub unreachable");
                // The rendered message carries a prefix before " - hub unreachable", so only its
                // ending is matched.
                Assert.Contains(app.GetEvents(), e => e.Level == Level.Warn && e.RenderedMessage.EndsWith(" - hub unreachable"));

                // As the Log page sets it for level Debug (every level) and category Database.
                service.LogLevelFilerEnable = service.LogCategoryFilterEnable = true;
                service.ActiveLogLevelFilter = Log.LineViewLogLevel.DEBUG;
                service.ActiveLogCategoryFilter = Log.LineViewLogCategory.DATABASE;
                var shown = new List<string>();
                // Disposing the subscription before the assertion limits the list to the two
                // records made inside. The NETWORK record is dropped by the DATABASE category
                // filter.
                using (service.Subscribe(entry => shown.Add(entry.Message)))
                {
                    Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.NETWORK, "hub unreachable");
                    Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.DATABASE, "table opened");
                }
                Assert.Equal(new[] { "table opened" }, shown);

                // Syslog from a g3ls host goes to the app log and the trace history, any other host to the system log.
                service.StartSyslogPipeline();
                using (var udp = new UdpClient())
                {
                    // Under syslog's priority rule (facility × 8 + severity), priorities 11 and 14
                    // are severities error and informational. The assertions expect these as Error
                    // and Info.
                    foreach (string datagram in new[] { "<11>Jan  2 03:04:05 g3ls-hub camd: camera 2 lost", "<14>Jan  2 03:04:05 router dhcpd: lease renewed" })
                    {
                        byte[] bytes = Encoding.ASCII.GetBytes(datagram);
                        // Sent to loopback port 514, where the pipeline started above listens.
                        udp.Send(bytes, bytes.Length, "127.0.0.1", 514);
                    }
                }
                // Polls for up to 100 × 50 ms = 5 s until the system log receives its event.
                for (int i = 0; i < 100 && system.GetEvents().Length == 0; i++)
                {
                    Thread.Sleep(50);
                }

                Assert.Contains(app.GetEvents(), e => e.Level == Level.Error && e.RenderedMessage.EndsWith(" - camd: camera 2 lost"));
                // Only the g3ls host's message reaches the trace history, with the syslog header
                // stripped.
                Assert.Equal("camd: camera 2 lost", service.TraceHistory.Single().Message);
                var received = system.GetEvents().Single();
                Assert.Equal(Level.Info, received.Level);
                Assert.EndsWith(" - dhcpd: lease renewed", received.RenderedMessage);
            }
            finally
            {
                // Stopping the pipeline releases port 514 even when an assertion failed.
                service.StopSyslogPipeline();
                Log.Initialize(null);
            }
        }
    }
}
