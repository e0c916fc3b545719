/*
 * Runs TestSequencer end to end with a recipe written to a temporary folder, a local hub process
 * on port 8085 and a local AWS process on a free port. It then checks the final state, the serial
 * written to the hub, the JSON report and its uploads. A second test checks that a recipe without
 * a ResultsFolder leaves the sequencer in Init. The constructor sets the global Settings,
 * including the recipe folder and name, before any service is built. Dispose stops both processes
 * and deletes the temporary folder recursively.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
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
    [Collection("Core")] // Settings' globals and the hub port 8085 are shared with the other LineView.Core tests
    public class TestSequencerTests : IDisposable
    {
        /// <summary>
        /// The GUID-named folder keeps each test instance's files apart.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "hubfunctional-" + Guid.NewGuid().ToString("N"));
        private HubStandInProcess _hub;
        private StandInProcess _aws;

        public TestSequencerTests()
        {
            // Creates the bucket folder under the folder later given to AwsStandIn.exe, where the
            // uploaded report is looked for.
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
            _hub?.Dispose();
            _aws?.Dispose();
            Directory.Delete(_dir, true);
        }

        [Fact]
        public async Task RecipeRunsFromRunToTheUploadedReport()
        {
            // The $$ raw string keeps single braces literal, as in the regex's {4}, while {{_dir}}
            // is interpolated.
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
            // The serial starts as "UNSET", so reading G3-0042 back shows the SetSerial step wrote
            // it.
            _hub = new HubStandInProcess(new ManufacturingInfo { SystemSerialNumber = "UNSET", HubSoftwareVersions = new HubSoftwareVersions { HubSoftwareVersion = "2.4.17" } }, port: 8085);
            _aws = new StandInProcess($"AwsStandIn.exe {StandInProcess.FreePort()} \"{Path.Combine(_dir, "aws")}\"");
            // Points the program's AWS calls at the local process's port.
            StandInProcess.PointAwsAt("http://127.0.0.1:" + _aws.Port);

            // The static hub address must be set before the service is constructed.
            G3lsHubGrpcClientService.LINESCAN_HUB_IP = "127.0.0.1";
            var events = new EventAggregator();
            var connected = new BlockingCollection<bool>();
            events.GetEvent<GrpcConnectionChangedEvent>().Subscribe(connected.Add);
            var hub = new G3lsHubGrpcClientService(events, null);
            try
            {
                bool up = false;
                // Stops on the first true, or when no change arrives for 30 s. A false received
                // meanwhile keeps the loop going.
                while (!up && connected.TryTake(out up, TimeSpan.FromSeconds(30)))
                {
                }
                Assert.True(up);
                var sequencer = new TestSequencer(hub, new G3lsReportService(events), new AwsService(events), events,
                    new LogService(LogManager.GetLogger("Torbenia.LineScan.LineView.App"), LogManager.GetLogger("hubSystemLogFileAppender"), events));
                sequencer.OperatorNameId = "op7";

                await sequencer.StartTest();
                // The prompt comes from the GetTextInput step. The value sent must match its
                // ^G3-[0-9]{4}$ pattern.
                Assert.True(SpinWait.SpinUntil(() => sequencer.Prompt != null, 10000));
                sequencer.Prompt.OnSendValue("G3-0042");
                // Set last, after the upload and the move to Done.
                Assert.True(SpinWait.SpinUntil(() => sequencer.Instructions == "Test has stopped. Press Run to Start.", 60000));
                Assert.Equal(TestSequencer.State.Done, sequencer.CurrentState);
                Assert.Equal("G3-0042", hub.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo.SystemSerialNumber);
                // The report file: <ResultsFolder>\<serial>_<start time>_G3lsEolResult_pb.json.
                string report = Directory.GetFiles(_dir, "*G3-0042_*" + Constants.TEST_PB_FILE_SUFFEX, SearchOption.AllDirectories).Single();
                // Backslashes are turned into slashes so Path.GetFileName also splits the path
                // where '\' is not a separator.
                string friendlyName = Path.GetFileName(report.Replace('\\', '/')).Replace(Constants.TEST_PB_FILE_SUFFEX, "");
                var json = JObject.Parse(File.ReadAllText(report));
                Assert.Equal("op7", (string)json["operatorNameId"]);
                Assert.Equal("HubFunctional.xml", (string)json["eolRecipeName"]);
                Assert.Equal(new[] { false, false, false, false, false }, json["testResults"].Values().Select(r => (bool)r["testFailure"]));
                // The uploads: the results folder's files to S3 under hub-functional/<friendly name>/, the report to DynamoDB.
                Assert.True(File.Exists(Path.Combine(_dir, "aws", "s3", "lineview-results", "hub-functional", friendlyName, "FullReport.csv")));
                // Exactly one item file is expected in the HubFunctional table folder.
                var item = JObject.Parse(File.ReadAllText(Directory.GetFiles(Path.Combine(_dir, "aws", "dynamodb", "HubFunctional")).Single()));
                Assert.Equal("G3-0042", (string)item["g3lsHubSerial"]["S"]);
                Assert.Contains("/lineview-results/hub-functional/" + friendlyName + "/FullReport.csv", item["testArtifacts"].ToString());
            }
            finally
            {
                // Shuts the plugin down so its streams close before Dispose stops the hub.
                hub.HubInterface.Shutdown();
            }
        }

        [Fact]
        public async Task RecipeWithoutResultsFolderDoesNotStart()
        {
            File.WriteAllText(Path.Combine(_dir, "HubFunctional.xml"), "<Recipe><GlobalValues/><Always NameSpace=\"Fixed\" Id=\"1\"/></Recipe>");
            var events = new EventAggregator();
            // Passes null for the hub, AWS and log services; the run is expected to stop at the
            // missing ResultsFolder before it uses them.
            var sequencer = new TestSequencer(null, new G3lsReportService(events), null, events, null);

            await sequencer.StartTest();

            // The sequencer stays in Init, and the reason is shown as the instructions.
            Assert.Equal(TestSequencer.State.Init, sequencer.CurrentState);
            Assert.Equal("The recipe sets no ResultsFolder: test not started.", sequencer.Instructions);
        }
    }
}
