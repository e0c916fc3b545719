/*
 * Runs helper processes under mono and hands back the port each one reports. StandInProcess starts
 * a process from the given arguments in the test output folder, blocks on its first output line
 * and parses the port from it. Stop kills the process; Dispose stops it only if it is still
 * running. HubStandInProcess first writes the given protobuf messages to a temporary JSON state
 * file and passes the port and that file on the command line. It builds plugins aimed at the
 * resulting endpoint and deletes the state file on Dispose. FreePort and PointAwsAt are static
 * helpers used by other fixtures.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using G3LS_Plugin;
using Google.Protobuf;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Torbenia.G3Ls;
using TortaNex.Core.Models;
using Xunit;

namespace LineView.Tests
{
    /// <summary>A stand-in from stubs/ run under mono in the test folder until it prints "listening on PORT"; Stop or Dispose ends it.</summary>
    public class StandInProcess : IDisposable
    {
        private readonly string _arguments;
        private Process _process;

        public StandInProcess(string arguments)
        {
            _arguments = arguments;
            // Because Start runs from the constructor, a constructed instance already has Port
            // set; otherwise the assertion in Start has thrown.
            Start();
        }

        public int Port { get; private set; }

        public void Start()
        {
            _process = Process.Start(new ProcessStartInfo("mono", _arguments) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory });
            // Only the first line is read, and the call blocks until the process writes that line
            // or closes its output.
            string line = _process.StandardOutput.ReadLine();
            Assert.StartsWith("listening on ", line);
            // The port is the last space-separated word: "listening on 50321" gives 50321.
            Port = int.Parse(line.Split(' ').Last());
        }

        public void Stop()
        {
            _process.Kill();
            _process.WaitForExit();
            // Clearing the field lets Dispose skip a process that was already stopped, and it
            // allows Start to be called again.
            _process = null;
        }

        public virtual void Dispose()
        {
            if (_process != null)
            {
                Stop();
            }
        }

        public static int FreePort()
        {
            // Binding to port 0 makes the system choose an unused port. The port is read back from
            // LocalEndpoint before the listener stops and releases it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The Aws* appSettings of the program's App.config, written to this test assembly's config and pointed at serviceUrl.</summary>
        public static void PointAwsAt(string serviceUrl)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            var settings = new Dictionary<string, string>
            {
                { "AwsServiceUrl", serviceUrl }, { "AwsRegion", "us-east-1" }, { "AwsS3BucketName", "lineview-results" },
                { "AwsAccessKeyId", "test" }, { "AwsSecretAccessKey", "test" },
                { "AwsLensAlignmentTable", "LensAlignment" }, { "AwsCameraAssemblyTable", "CameraAssembly" },
                { "AwsHubFunctionalTable", "HubFunctional" }, { "AwsTimestreamDatabase", "LineView" }, { "AwsTimestreamTable", "HubFunctional" }
            };
            foreach (var setting in settings)
            {
                // Removing the key before adding it leaves each key with only the new value rather
                // than a combined one.
                config.AppSettings.Settings.Remove(setting.Key);
                config.AppSettings.Settings.Add(setting.Key, setting.Value);
            }
            config.Save();
            // RefreshSection makes the next read of appSettings come from the file that was just
            // saved.
            ConfigurationManager.RefreshSection("appSettings");
            // Mono keeps the configuration that it read first and RefreshSection does not drop it: drop it here.
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null);
            // Both lookups use ?., so on a runtime without these private fields this step does
            // nothing.
            system?.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(system, null);
        }
    }

    /// <summary>stubs/HubStandIn on 127.0.0.1:port (0: a free one), started from the state given (a null part is unset); Dispose also deletes its state file.</summary>
    public class HubStandInProcess : StandInProcess
    {
        private readonly string _stateFile;

        public HubStandInProcess(ManufacturingInfo manufacturingInfo, CalibrationData calibration = null, PreCalibrationData preCalibration = null, int port = 0)
            : this(WriteState(("calibration", calibration), ("preCalibration", preCalibration), ("manufacturingInfo", manufacturingInfo)), port)
        {
        }

        /// <summary>
        /// The command line is HubStandIn.exe, then the port, then the quoted state file path. Port
        /// 0 is passed as is, and Start reads the port that the process reports.
        /// </summary>
        private HubStandInProcess(string stateFile, int port) : base($"HubStandIn.exe {port} \"{stateFile}\"") => _stateFile = stateFile;

        public string Endpoint => "127.0.0.1:" + Port;

        public Gen3LineScanPlugin Plugin(GameType? gameType = null, ILogger<Gen3LineScanPlugin> logger = null)
        {
            // Each call builds a new plugin that the caller must initialize and shut down; a null
            // gameType is passed through unset.
            return new Gen3LineScanPlugin(logger ?? NullLogger<Gen3LineScanPlugin>.Instance, new ShotHandlerOptions { HandlerEndpoint = Endpoint, GameType = gameType });
        }

        public override void Dispose()
        {
            base.Dispose();
            // This runs after base.Dispose, so the process has ended before its state file is
            // deleted.
            File.Delete(_stateFile);
        }

        private static string WriteState(params (string Name, IMessage Value)[] parts)
        {
            string file = Path.GetTempFileName();
            // Null parts are left out; with only manufacturing info the file is
            // {"manufacturingInfo":{...}}, and each message is written by protobuf's JSON
            // formatter.
            File.WriteAllText(file, "{" + string.Join(",", parts.Where(p => p.Value != null).Select(p => $"\"{p.Name}\":{JsonFormatter.Default.Format(p.Value)}")) + "}");
            return file;
        }
    }
}
