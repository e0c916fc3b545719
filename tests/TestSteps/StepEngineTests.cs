/*
 * Recipe tests that write an XML recipe to a per-test folder, load it with Load, run the root step
 * and compare the sorted results that Results reads from the report. The steps and the report
 * service share one EventAggregator, so a published StopTestsEvent reaches a running sequence.
 * Settings is static: each test initializes it, and Load writes HaveFailures. The hub test starts
 * a HubStandInProcess on port 8085 and hands the steps its plugin through the nested Hub class.
 * The last test drives VexosReportGenerator directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using G3LS_Plugin;
using Prism.Events;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.EventArgs;
using Torbenia.LineScan.LineView.Core.Events;
using Torbenia.LineScan.LineView.Core.Services;
using Torbenia.LineScan.LineView.Core.TestSteps;
using Xunit;

namespace LineView.Tests.TestSteps
{
    /// <summary>
    /// Recipes that the test writes, run as the Hub Functional page runs them: TaskConfig.Load,
    /// G3lsReportService.Reset, Run on the root step, and StopReporting at the end.
    /// </summary>
    [Collection("Core")] // Settings' globals and the hub port 8085 are shared with the other LineView.Core tests
    public class StepEngineTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new class instance for every test, so each test gets its own GUID-named
        /// folder, which Dispose deletes recursively.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "steps-" + Guid.NewGuid().ToString("N"));
        private readonly EventAggregator _events = new EventAggregator();
        private readonly G3lsReportService _report;

        public StepEngineTests()
        {
            Directory.CreateDirectory(_dir);
            Settings.Initialize(new UserSettingsService());
            // The report service gets the same aggregator that Load passes to TaskConfig.Load.
            _report = new G3lsReportService(_events);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private IStep Load(string steps, IG3lsHubGrpcClients hub = null)
        {
            string recipe = Path.Combine(_dir, "recipe.xml");
            // Each recipe sets ResultsFolder to _dir/results, the folder where the later
            // assertions look for FullReport.csv, EolResults.csv and the camera plot.
            File.WriteAllText(recipe, $"<Recipe><GlobalValues><SetGlobal Key=\"ResultsFolder\">{_dir}/results</SetGlobal></GlobalValues>{steps}</Recipe>");
            IStep root = TaskConfig.Load(recipe, hub, _report, _events, null);
            Settings.GlobalValues["HaveFailures"] = "false";
            // The report is reset with a fixed timestamp after loading and before the caller runs
            // the root step.
            _report.Reset("2024-01-02_03-04-05");
            return root;
        }

        private string Results()
        {
            // Gives one "Name+" or "Name-" per result. The ordinal sort puts a prefix first and
            // orders by character code, so "Measure" comes before "Measure.Name" and "OnPass"
            // before "OrFails" ('n' < 'r').
            return string.Join(" ", _report.EolReport.TestResults.OrderBy(r => r.Key, StringComparer.Ordinal).Select(r => r.Key + (r.Value.TestFailure ? "-" : "+")));
        }

        [Fact]
        public async Task RecipeStepsPassOrFailByTheirChecks_OneResultEach_ReportFilesWritten()
        {
            // The script prints three "Name, value" lines, which the ValueChecks match by name.
            // Voltage 3.3 lies within 3.0 to 3.5 and passes. Ok prints True but Expects false, so
            // it fails. Name prints the quoted text "G3 A" and passes against RequiredValue G3 A.
            File.WriteAllText(Path.Combine(_dir, "measure.sh"), "echo 'Voltage, 3.3'\necho 'Ok, True'\necho 'Name, \"G3 A\"'\n");
            // In the $$ raw string only {{_dir}} is interpolated, so the single braces of the
            // regex {4} stay literal.
            IStep root = Load($$"""
                <StepSequencer NameSpace="Root" Id="1">
                  <InternalStep NameSpace="Folder" Id="2" Type="VerifyFolder"/>
                  <GetTextInput NameSpace="Serial" Id="3" Key="HubSerialNumber" Regex="^G3-[0-9]{4}$"/>
                  <Always NameSpace="Fixed" Id="4"/>
                  <ConditionalSplit NameSpace="Split" Id="5">
                    <Condition>Fixed</Condition>
                    <SplitType>Pass</SplitType>
                    <RunWhenTrue><Always NameSpace="OnPass" Id="6"/></RunWhenTrue>
                    <RunWhenFalse><Always NameSpace="OnFail" Id="7" Pass="false"/></RunWhenFalse>
                  </ConditionalSplit>
                  <StepSequencer NameSpace="Either" Id="8" OperationType="OR">
                    <Always NameSpace="OrFails" Id="9" Pass="false"/>
                    <Always NameSpace="OrPasses" Id="10"/>
                  </StepSequencer>
                  <StepSequencer NameSpace="Both" Id="11" OperationType="AND">
                    <Always NameSpace="AndFails" Id="12" Pass="false"/>
                    <Always NameSpace="AndSkipped" Id="13"/>
                  </StepSequencer>
                  <ExecutableStep NameSpace="Measure" Id="14">
                    <Command>/bin/sh</Command>
                    <Arguments>{{_dir}}/measure.sh</Arguments>
                    <ValueChecks>
                      <MinMax Name="Voltage" Id="15" min="3.0" max="3.5"/>
                      <Boolean Name="Ok" Id="16" Expects="false"/>
                      <String Name="Name" Id="17" RequiredValue="G3 A"/>
                    </ValueChecks>
                  </ExecutableStep>
                </StepSequencer>
                """);
            // "not a serial" fails ^G3-[0-9]{4}$, so the step prompts again and takes "G3-0007".
            // That value then leads the FullReport.csv lines.
            var answers = new Queue<string>(new[] { "not a serial", "G3-0007" });
            root.TaskPrompt += (step, prompt) => prompt.OnSendValue(answers.Dequeue());

            // Root fails because Both and Measure fail. Either is an OR sequencer and passes
            // through OrPasses although OrFails fails. AndSkipped and OnFail have no results: the
            // AND sequencer stops after AndFails, and Split took RunWhenTrue because Fixed passed.
            Assert.False(await root.Run());
            // Reporting is stopped before either CSV file is read.
            _report.StepDataReporter.StopReporting();

            Assert.Equal("AndFails- Both- Either+ Fixed+ Folder+ Measure- Measure.Name+ Measure.Ok- Measure.Voltage+ OnPass+ OrFails- OrPasses+ Root- Serial+ Split+", Results());
            string[] full = File.ReadAllLines(Path.Combine(_dir, "results", "FullReport.csv"));
            Assert.Contains("G3-0007,15,Voltage,PASS,3.3,MINMAX,3,3.5,,,", full);
            Assert.Contains("G3-0007,14,Measure,FAIL,,STEP,,,,,", full);
            string[] eol = File.ReadAllLines(Path.Combine(_dir, "results", "EolResults.csv"));
            // One line more than the 15 results listed above.
            Assert.Equal(16, eol.Length);
            Assert.Contains("Measure.Ok,FAIL,true,false,false,Got: True, Expected: False", eol);
        }

        [Fact]
        public async Task AProgramThatCannotStartFailsItsStep()
        {
            // The command points at a file that does not exist, and the failure comes back as a
            // false result from Run, not as an exception.
            IStep root = Load($$"""
                <ExecutableStep NameSpace="Missing" Id="1">
                  <Command>{{_dir}}/missing.sh</Command>
                </ExecutableStep>
                """);

            Assert.False(await root.Run());
            Assert.Equal("Missing-", Results());
        }

        [Fact]
        public async Task StopEndsARunningSequenceAsFailed()
        {
            IStep root = Load("""
                <StepSequencer NameSpace="Root" Id="1">
                  <GetTextInput NameSpace="Serial" Id="2" Key="HubSerialNumber" Regex=".+"/>
                  <Always NameSpace="After" Id="3"/>
                </StepSequencer>
                """);
            bool prompted = false;
            root.TaskPrompt += (step, prompt) => prompted = true;

            // Run is started without awaiting it. Prompted is already true when Run returns its
            // task, so TaskPrompt fired inside the call. The handler never answers, so the
            // sequence waits in Serial until the stop event ends it.
            Task<bool> run = root.Run();
            Assert.True(prompted);
            _events.GetEvent<StopTestsEvent>().Publish();

            // The 5-second bound turns a run that does not stop into a failed assertion. After
            // never runs and so has no result.
            Assert.Same(run, await Task.WhenAny(run, Task.Delay(5000)));
            Assert.False(run.Result);
            Assert.Equal(TestStatus.Failed, root.Status);
            Assert.Equal("Root- Serial-", Results());
        }

        [Fact]
        public async Task HubStepsConfigureReadAndCompareTheHub()
        {
            var info = new ManufacturingInfo { SystemSerialNumber = "UNSET", HubSoftwareVersions = new HubSoftwareVersions { HubSoftwareVersion = "2.4.17" } };
            foreach (CameraSelection camera in Enum.GetValues(typeof(CameraSelection)))
            {
                // One board entry for each CameraSelection value, all with version 1.2.
                info.CameraBoardInfo.Add(new CameraBoardInfo { CameraSelection = camera, CameraBoard = new BoardInfo { Version = "1.2" } });
            }
            // The step keeps its reference folder under CommonApplicationData; one the test makes goes again.
            string referenceRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Contoso Devices");
            // The finally block deletes the reference folder only when this test created it.
            bool referenceRootExisted = Directory.Exists(referenceRoot);
            // The reference profile: one bright peak on each camera.
            AllCamerasCompareStep.HubFunctionalReferenceCldFileAndPath = Path.Combine(_dir, "ref.CLD");
            // A header line followed by 1500 rows: rows 700 to 719 are 200 on all four cameras and
            // every other row is 20.
            File.WriteAllLines(AllCamerasCompareStep.HubFunctionalReferenceCldFileAndPath, new[] { "Cam1 Cam2 Cam3 Cam4" }.Concat(Enumerable.Range(0, 1500).Select(p => p >= 700 && p < 720 ? "200 200 200 200" : "20 20 20 20")));
            Directory.CreateDirectory(Path.Combine(_dir, "results"));
            // GRPCStep calls the hub at the hub connection's address and port, as the program does.
            G3lsHubGrpcClientService.LINESCAN_HUB_IP = "127.0.0.1";
            var hub = new HubStandInProcess(info, port: 8085);
            var plugin = hub.Plugin();
            try
            {
                Assert.Equal(8085, hub.Port);
                Assert.True(plugin.Initialize(true));
                IStep root = Load("""
                    <StepSequencer NameSpace="Hub" Id="1">
                      <GRPCConfigStep NameSpace="SetLogLevel" Id="2">
                        <SetCall>SetHubLogLevel</SetCall>
                        <NewValues><Property Name="SyslogLevel" Value="Debug"/></NewValues>
                      </GRPCConfigStep>
                      <GRPCStep NameSpace="GetLogLevel" Id="3" Target="HUB">
                        <Call>GetHubLogLevel</Call>
                        <ValueChecks><String Name="SyslogLevel" Id="4" RequiredValue="Debug"/></ValueChecks>
                      </GRPCStep>
                      <SetLedsToTestSTateStep NameSpace="Leds" Id="5"/>
                      <SetHubManufacturingInfo NameSpace="SetSerial" Id="6"/>
                      <VerifyHubManufacturingInfo NameSpace="VerifySerial" Id="7"/>
                      <AllCamerasCompareStep NameSpace="Cameras" Id="8"/>
                    </StepSequencer>
                    """, new Hub(plugin));
                // SetSerial writes this value to the hub, replacing the "UNSET" serial the hub
                // started with, as the assertion below confirms.
                Settings.GlobalValues["HubSerialNumber"] = "G3-0042";

                // The stand-in has no cameras, so its lines are empty and every camera misses the reference.
                Assert.False(await root.Run());

                // Hub fails only because its child Cameras fails; every other step passes.
                Assert.Equal("Cameras- GetLogLevel+ GetLogLevel.SyslogLevel+ Hub- Leds+ SetLogLevel+ SetSerial+ VerifySerial+", Results());
                Assert.Equal("G3-0042", plugin.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo.SystemSerialNumber);
                Assert.Contains("Camera4 failed comparison test", _report.EolReport.TestResults["Cameras"].TestFailureReason);
                // The plot is written into the results folder created above.
                Assert.True(File.Exists(Path.Combine(_dir, "results", "Camera4_Plot.pdf")));
            }
            finally
            {
                // Runs even when an assertion throws, so the hub, the plugin and any reference
                // folder this test made do not outlive it.
                plugin.Shutdown();
                hub.Dispose();
                if (!referenceRootExisted && Directory.Exists(referenceRoot))
                {
                    Directory.Delete(referenceRoot, true);
                }
            }
        }

        [Fact]
        public void VexosReportIsWrittenInTheFolderTheReferenceComparePageGives()
        {
            // As the Reference Compare page saves it: reset, VexosReportPath, start, one result, stop.
            _report.Reset("2024-01-02_03-04-05");
            Settings.GlobalValues["VexosReportPath"] = _dir;
            var vexos = new VexosReportGenerator(_report, _events);
            vexos.StartReportFile();
            vexos.ManuallyAddResult("Lens_Alignment", true, "G3LS.ReferenceCompare", "Faulting Peak: 2");
            // ManuallyAddResult was passed true, and that result comes out as FAIL in the line.
            // The first argument here, LA-0001, becomes the line's second field.
            vexos.StopReportLensAlignmentReport("LA-0001", "op7");

            // Single fails the test unless the file has exactly one line.
            string line = File.ReadAllLines(Path.Combine(_dir, "VexosReport.csv")).Single();
            Assert.StartsWith("Siemens Parser File Version 5.0,LA-0001,,,,FAIL,Lens_Alignment,", line);
            Assert.EndsWith(",G3LS.ReferenceCompare,Faulting Peak: 2,,,,", line);
        }

        /// <summary>The hub connection as the steps use it: the plugin and whether it is connected.</summary>
        private class Hub : IG3lsHubGrpcClients
        {
            public Hub(IG3lsHubMethods hubInterface)
            {
                HubInterface = hubInterface;
            }

            /// <summary>
            /// Only HubInterface and Connected return values. Every other member throws
            /// NotSupportedException, so a step that reads one of them fails loudly.
            /// </summary>
            public IG3lsHubMethods HubInterface { get; }
            public bool Connected => true;
            public CalibrationData CurrentCalibration => throw new NotSupportedException();
            public bool CurrentCalibrationValid => throw new NotSupportedException();
            public ManufacturingInfo CurrentManufacturingInfo => throw new NotSupportedException();
            public int RawDataPollRate { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
            public HubStateEnum HubState => throw new NotSupportedException();
            public TrackingStateEnum TrackingState => throw new NotSupportedException();
            public bool CalibrationMismatch => throw new NotSupportedException();
            public bool NeedToRunCalibration => throw new NotSupportedException();
            public bool SystemError => throw new NotSupportedException();
            public bool MissingPcCalFile => throw new NotSupportedException();
            public bool LastCalibrationFailed => throw new NotSupportedException();
            /// <summary>
            /// Adding and removing handlers does nothing, so subscribing to the event does not
            /// throw.
            /// </summary>
            public event EventHandler<CalibrationDataEventArgs> CalibrationEventHandler { add { } remove { } }
            public SetTrackingModeResponse SetTrackingMode(SetTrackingModeRequest request) => throw new NotSupportedException();
            public void UpdateCalibrationMismatch() => throw new NotSupportedException();
            public void UpdateCalibrationData() => throw new NotSupportedException();
            public void UpdateLocalSwuVersion(Version localSwuVersion) => throw new NotSupportedException();
        }
    }
}
