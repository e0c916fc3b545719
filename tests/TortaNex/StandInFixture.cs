/*
 * Starts a dotnet helper process for the API client tests and builds client options pointed at it.
 * The constructor picks a free port and writes the JSON Values to a temporary file. It then walks
 * up from the test output folder to find the stubs folder and starts the helper dll built in the
 * same configuration as the tests. It waits up to 30 seconds for the helper's listening message.
 * Dispose kills the process if it is still running and deletes the values file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using TortaNex.Core.Api.Client;
using TortaNex.Core.Models;

namespace LineView.Tests.TortaNex
{
    /// <summary>
    /// Starts stubs/TortaNexStandIn on a free loopback port with the values below, and ends it.
    /// </summary>
    public class StandInFixture : IDisposable
    {
        public const string Values = @"{""config"":{""simulatorId"":7,""distanceFromTeeToScreen"":120.0,""trackingWidth"":80.0,""frameSpacing"":10.0},
""kitConfig"":{""location"":1},""kitDevices"":[{""name"":""G3LS"",""connectionType"":1}],
""gameConfigs"":[{""gameType"":""Golf"",""trackedObjectSizeInInches"":1.68,""shotDetectionTimeoutInMilliseconds"":3000},{""gameType"":1,""trackedObjectSizeInInches"":2.9,""shotDetectionTimeoutInMilliseconds"":500}],
""gameLicenses"":[]}";

        private readonly Process _process;
        private readonly string _valuesFile = Path.GetTempFileName();

        public string BaseUrl { get; }

        public StandInFixture()
        {
            var port = StandInProcess.FreePort();
            BaseUrl = $"http://127.0.0.1:{port}";
            File.WriteAllText(_valuesFile, Values);

            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\'));
            // The output folder's parent names the configuration: .../bin/Debug/net48 gives Debug,
            // which picks the helper's matching build folder.
            var configuration = dir.Parent.Name; // tests/bin/<Configuration>/net48
            // Walks up through parent folders until one contains a stubs folder.
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
            {
                dir = dir.Parent;
            }

            var dll = Path.Combine(dir.FullName, "stubs", "TortaNexStandIn", "bin", configuration, "net10.0", "TortaNexStandIn.dll");
            _process = new Process { StartInfo = new ProcessStartInfo("dotnet", $"\"{dll}\" {port} \"{_valuesFile}\"") { UseShellExecute = false, RedirectStandardOutput = true } };
            var listening = new TaskCompletionSource<bool>();
            _process.OutputDataReceived += (_, e) =>
            {
                // Output lines arrive on another thread. TrySetResult ignores later matching
                // lines, and ?. handles the null Data sent when output ends.
                if (e.Data?.Contains("Now listening on") == true)
                {
                    listening.TrySetResult(true);
                }
            };
            _process.Start();
            _process.BeginOutputReadLine();
            // A constructor that throws leaves no object for the caller to dispose, so the process
            // and values file are cleaned up here before the throw.
            if (!listening.Task.Wait(TimeSpan.FromSeconds(30)))
            {
                Dispose();
                throw new TimeoutException("The TortaNex stand-in did not start: " + dll);
            }
        }

        public ApiClientOptions Options(ClientType clientType = ClientType.Unknown, string api = "api")
        {
            // ApiUrl is {BaseUrl}/ followed by api, for example {BaseUrl}/v2 for api "v2", while
            // Url is always {BaseUrl}/core.
            return new ApiClientOptions { ClientType = clientType, ApiUrl = $"{BaseUrl}/{api}", Url = $"{BaseUrl}/core" };
        }

        public void Dispose()
        {
            if (!_process.HasExited)
            {
                _process.Kill();
            }

            _process.Dispose();
            File.Delete(_valuesFile);
        }
    }
}
