using System;
using System.IO;
using log4net;
using log4net.Config;
using Prism.Events;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Services;
using Xunit;

namespace LineView.Tests.App
{
    /// <summary>
    /// The logging that App.RegisterTypes sets up (App itself is a WPF Application): the program's
    /// App.config, with LogDir set, sends the two loggers App declares to their files, and the app
    /// log is the file that LogService.GetLogFileName names (the Log page opens it).
    /// </summary>
    [Collection("Core")]
    public class LoggingSetupTests
    {
        [Fact]
        public void AppConfigWritesTheAppLogWhereLogServiceLooksForIt()
        {
            string logDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            GlobalContext.Properties["LogDir"] = logDir;
            XmlConfigurator.Configure(new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Torbenia.LineScan.LineView.exe.config")));
            var service = new LogService(LogManager.GetLogger("Torbenia.LineScan.LineView.App"), LogManager.GetLogger("hubSystemLogFileAppender"), new EventAggregator());
            Log.Initialize(service);
            try
            {
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.APPLICATION, "app started");
                LogManager.ResetConfiguration();

                Assert.Contains(" - app started", File.ReadAllText(service.GetLogFileName()));
            }
            finally
            {
                Log.Initialize(null);
                foreach (string file in Directory.GetFiles(Path.GetDirectoryName(logDir), Path.GetFileName(logDir) + "*"))
                {
                    File.Delete(file);
                }
                if (Directory.Exists(logDir))
                {
                    Directory.Delete(logDir, true);
                }
            }
        }
    }
}
