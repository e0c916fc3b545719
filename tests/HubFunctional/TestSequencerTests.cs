using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using Newtonsoft.Json.Linq;
using Prism.Events;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using Torbenia.LineScan.LineView.Core.Services;
using Xunit;

namespace LineView.Tests.HubFunctional
{
    /// <summary>
    /// The Hub Functional job as the page runs it: TestSequencer (built from the services App
    /// registers) loads the configured recipe, Run starts it, the operator answers the serial
    /// prompt, and the run ends in Done with the EOL report written and uploaded to the hub and AWS
    /// stand-ins.
    /// </summary>
    [Collection("Core")] // Settings' globals and the hub port 8085 are shared with the other 018 tests
    public class TestSequencerTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "hubfunctional-" + Guid.NewGuid().ToString("N"));
        private readonly List<Process> _standIns = new List<Process>();

        public TestSequencerTests()
        {
            Directory.CreateDirectory(Path.Combine(_dir, "aws", "s3", "lineview-results"));
            // As App.RegisterTypes: settings first (here also the recipe's folder and name), before
            // the hub service's type reads the hub address.
            Settings.Initialize(new UserSettingsService());
            Settings.LineViewMode = UserSettingsService.LineViewOperatingModes.HubFunctionalTests;
            Settings.GlobalValues["ConfigDir"] = _dir;
            Settings.GlobalValues["SelectedConfigName"] = "HubFunctional.xml";
        }

        public void Dispose()
        {
            foreach (var process in _standIns)
            {
                process.Kill();
                process.WaitForExit();
            }
            Directory.Delete(_dir, true);
        }

        private void Start(string arguments)
        {
            var process = Process.Start(new ProcessStartInfo("mono", arguments) { UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory });
            _standIns.Add(process);
            Assert.StartsWith("listening on", process.StandardOutput.ReadLine());
        }

        [Fact]
        public async Task RecipeRunsFromRunToTheUploadedReport()
        {
            File.WriteAllText(Path.Combine(_dir, "hub.json"), "{\"manufacturingInfo\":{\"systemSerialNumber\":\"UNSET\",\"hubSoftwareVersions\":{\"hubSoftwareVersion\":\"2.4.17\"}}}");
            File.WriteAllText(Path.Combine(_dir, "HubFunctional.xml"), $$"""
                <Recipe>
                  <GlobalValues><SetGlobal Key="ResultsFolder">{{_dir}}/results</SetGlobal></GlobalValues>
                  <StepSequencer NameSpace="HubFunctional" Id="1">
                    <GetTextInput NameSpace="Serial" Id="2" Key="HubSerialNumber" Regex="^G3-[0-9]{4}$"/>
                    <InternalStep NameSpace="Folder" Id="3" Type="VerifyFolder"/>
                    <SetHubManufacturingInfo NameSpace="SetSerial" Id="4"/>
                    <VerifyHubManufacturingInfo NameSpace="VerifySerial" Id="5"/>
                  </StepSequencer>
                </Recipe>
                """);
            int awsPort = FreePort();
            Start($"HubStandIn.exe 8085 \"{Path.Combine(_dir, "hub.json")}\"");
            Start($"AwsStandIn.exe {awsPort} \"{Path.Combine(_dir, "aws")}\"");
            SetAppSettings("http://127.0.0.1:" + awsPort);

            G3lsHubGrpcClientService.LINESCAN_HUB_IP = "127.0.0.1";
            var events = new EventAggregator();
            var connected = new BlockingCollection<bool>();
            events.GetEvent<GrpcConnectionChangedEvent>().Subscribe(connected.Add);
            var hub = new G3lsHubGrpcClientService(events, null);
            try
            {
                bool up = false;
                while (!up && connected.TryTake(out up, TimeSpan.FromSeconds(30)))
                {
                }
                Assert.True(up);
                var sequencer = new TestSequencer(hub, new G3lsReportService(events), new AwsService(events), events,
                    new LogService(LogManager.GetLogger("Torbenia.LineScan.LineView.App"), LogManager.GetLogger("hubSystemLogFileAppender"), events));
                sequencer.OperatorNameId = "op7";

                await sequencer.StartTest();
                Assert.True(SpinWait.SpinUntil(() => sequencer.Prompt != null, 10000));
                sequencer.Prompt.OnSendValue("G3-0042");
                // Set last, after the upload and the move to Done.
                Assert.True(SpinWait.SpinUntil(() => sequencer.Instructions == "Test has stopped. Press Run to Start.", 60000));
                Assert.Equal(TestSequencer.State.Done, sequencer.CurrentState);
                Assert.Equal("G3-0042", hub.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo.SystemSerialNumber);
                // The report file: <ResultsFolder>\<serial>_<start time>_G3lsEolResult_pb.json.
                string report = Directory.GetFiles(_dir, "*G3-0042_*" + Constants.TEST_PB_FILE_SUFFEX, SearchOption.AllDirectories).Single();
                string friendlyName = Path.GetFileName(report.Replace('\\', '/')).Replace(Constants.TEST_PB_FILE_SUFFEX, "");
                var json = JObject.Parse(File.ReadAllText(report));
                Assert.Equal("op7", (string)json["operatorNameId"]);
                Assert.Equal("HubFunctional.xml", (string)json["eolRecipeName"]);
                Assert.Equal(new[] { false, false, false, false, false }, json["testResults"].Values().Select(r => (bool)r["testFailure"]));
                // The uploads: the results folder's files to S3 under hub-functional/<friendly name>/, the report to DynamoDB.
                Assert.True(File.Exists(Path.Combine(_dir, "aws", "s3", "lineview-results", "hub-functional", friendlyName, "FullReport.csv")));
                var item = JObject.Parse(File.ReadAllText(Directory.GetFiles(Path.Combine(_dir, "aws", "dynamodb", "HubFunctional")).Single()));
                Assert.Equal("G3-0042", (string)item["g3lsHubSerial"]["S"]);
                Assert.Contains("/lineview-results/hub-functional/" + friendlyName + "/FullReport.csv", item["testArtifacts"].ToString());
            }
            finally
            {
                hub.HubInterface.Shutdown();
            }
        }

        [Fact]
        public async Task RecipeWithoutResultsFolderDoesNotStart()
        {
            File.WriteAllText(Path.Combine(_dir, "HubFunctional.xml"), "<Recipe><GlobalValues/><Always NameSpace=\"Fixed\" Id=\"1\"/></Recipe>");
            var events = new EventAggregator();
            var sequencer = new TestSequencer(null, new G3lsReportService(events), null, events, null);

            await sequencer.StartTest();

            Assert.Equal(TestSequencer.State.Init, sequencer.CurrentState);
            Assert.Equal("The recipe sets no ResultsFolder: test not started.", sequencer.Instructions);
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>The Aws* appSettings of the program's App.config, pointed at the stand-in.</summary>
        private static void SetAppSettings(string serviceUrl)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            foreach (var setting in new Dictionary<string, string>
            {
                { "AwsServiceUrl", serviceUrl }, { "AwsRegion", "us-east-1" }, { "AwsS3BucketName", "lineview-results" },
                { "AwsAccessKeyId", "test" }, { "AwsSecretAccessKey", "test" }, { "AwsHubFunctionalTable", "HubFunctional" }
            })
            {
                config.AppSettings.Settings.Remove(setting.Key);
                config.AppSettings.Settings.Add(setting.Key, setting.Value);
            }
            config.Save();
            ConfigurationManager.RefreshSection("appSettings");
            // Mono keeps the configuration that it read first and RefreshSection does not drop it: drop it here.
            var system = typeof(ConfigurationManager).GetField("configSystem", BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null);
            system?.GetType().GetField("cfg", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(system, null);
        }
    }
}
