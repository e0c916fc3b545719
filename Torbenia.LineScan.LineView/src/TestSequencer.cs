/*
 * Runs one end-of-line test cycle through a Stateless state machine. StartTest loads a step tree
 * from the selected config and fires Continue, and entering ExecutingSteps runs it. A finished,
 * failed or stopped run goes to DataUpload, which fills in the report header, sends the results
 * folder to S3, then writes the report as JSON and sends it to the hub functional table before
 * moving to Done. Cancelling goes straight to Done and skips the upload. Prompts raised by steps
 * are queued and only the head is exposed for the view. Run data such as ResultsFolder,
 * HubSerialNumber and SelectedConfigName is shared with steps and services through
 * Core.Settings.GlobalValues.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Amazon.TimestreamWrite;
using Amazon.TimestreamWrite.Model;
using Torbenia.G3Ls.Eol;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using Torbenia.LineScan.LineView.Core.TestSteps;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using Newtonsoft.Json;
using Stateless;
using Prism.Events;

namespace Torbenia.LineScan.LineView
{
    /// <summary>
    /// The view binds to this class: CurrentState, Instructions, AutomateLabel, Prompt and
    /// Sequencer each raise PropertyChanged, and each setter does so only when the value actually
    /// changes.
    /// </summary>
    public class TestSequencer : INotifyPropertyChanged
    {
        /// <summary>
        /// Appended to a test's measure name to name its pass/fail Timestream record, so a result
        /// keyed "Voltage" also gets a "Voltage.passed" record.
        /// </summary>
        private static string TIMESTREAM_RECORD_PASSED_KEY = ".passed";
        private G3lsReportService _g3lsReportService;
        private Core.Services.AwsService _awsService;
        private IEventAggregator _eventAggregator;
        private Core.Services.LogService _logService;
        private IG3lsHubGrpcClients _grpcClients;
        /// <summary>
        /// Set in StartTest and used for the folder suffixes, the report reset and the report's
        /// start timestamp.
        /// </summary>
        private DateTime _testStartDateTime;
        /// <summary>
        /// Set when DataUpload is entered, so it marks when the steps ended, not when the upload
        /// finished.
        /// </summary>
        private DateTime _testEndDateTime;
        /// <summary>
        /// Set only in PostProcess. S3ArtifactsSend and WritePbFileToDiskAndDynamoDb read these two
        /// fields, so PostProcess must run before them.
        /// </summary>
        private string _testFriendlyName;
        private string _testResultsFolderPath;

        /// <summary>
        /// Init is the enum's default value, so _current_state starts in Init and the state machine
        /// begins there.
        /// </summary>
        public enum State
        {
            Init,
            ExecutingSteps,
            Stopping,
            DataUpload,
            Done
        }
        /// <summary>
        /// Serves as the state machine's external storage, so every transition passes through this
        /// setter and notifies the view.
        /// </summary>
        public State CurrentState { 
            get {
                return _current_state;
            }
            private set {
                if (value != _current_state)
                {
                    _current_state = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("CurrentState"));
                }
            }
        }
        State _current_state;

        string _instructions = "";
        public string Instructions { 
            get { 
                return _instructions;
            }
            set
            {
                if (value != _instructions)
                {
                    _instructions = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Instructions"));
                }
            }
        }

        /// <summary>
        /// Read once when the object is built; HaveReturned compares it with the current global to
        /// detect that another config was selected.
        /// </summary>
        private string _current_config = (string)Core.Settings.GlobalValues["SelectedConfigName"];

        string _automateLabel = "Run";
        public string AutomateLabel
        {
            get
            {
                return _automateLabel;
            }
            private set
            {
                if (value != _automateLabel)
                {
                    _automateLabel = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("AutomateLabel"));
                }
            }
        }

        public string OperatorNameId { get; set; }

        private StateMachine<State, Trigger> _state_machine;

        /// <summary>
        /// Fired by the public methods and by the entry handlers; the Configure calls in the
        /// constructor define which of them each state accepts, permits or ignores.
        /// </summary>
        enum Trigger
        {
            Continue,
            TestDone,
            StopTest,
            CancelTest,
            DataUploadDone,
            Wait,
            Error
        }

        /// <summary>
        /// First-in first-out queue of wrapped prompts; only the head is visible through Prompt,
        /// and each wrapped callback removes the head before passing the answer to the step.
        /// </summary>
        Queue<TaskPromptEventArgs> _prompt = new Queue<TaskPromptEventArgs>();

        /// <summary>
        /// Returns null when the queue is empty, which the view can treat as no prompt.
        /// </summary>
        public TaskPromptEventArgs Prompt
        {
            get
            {
                if (_prompt.Count > 0)
                {
                    return _prompt.Peek();
                }

                return null;
            }
        }

        /// <summary>
        /// Notifies only when the queue goes from empty to one item. A later prompt waits behind
        /// the current head, and since the head does not change, there is nothing new to show.
        /// </summary>
        private void PromptEnqueue(TaskPromptEventArgs args)
        {
            _prompt.Enqueue(args);
            if (_prompt.Count == 1)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Prompt"));
            }
        }

        /// <summary>
        /// On an empty queue this does nothing and raises nothing; otherwise it always notifies,
        /// because the head has changed or become null.
        /// </summary>
        private void PromptDequeue()
        {
            if (_prompt.Count > 0)
            {
                _prompt.Dequeue();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Prompt"));
            }
        }

        IStep _sequencer;
        public IStep Sequencer
        {
            get
            {
                return _sequencer;
            }
            private set {
                if (_sequencer != value)
                {
                    _sequencer = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Sequencer"));
                }
            }
        }

        /// <summary>
        /// Wires the CancelTestsEvent to CancelTest, builds the state machine and loads the config.
        /// Loading is called directly because building the machine does not run Init's entry
        /// action.
        /// </summary>
        public TestSequencer(
                    IG3lsHubGrpcClients grpcClients,
                    G3lsReportService g3lsReportService, 
                    Torbenia.LineScan.LineView.Core.Services.AwsService awsService, 
                    IEventAggregator eventAggregator,
                    Torbenia.LineScan.LineView.Core.Services.LogService logService)
        {
            _grpcClients = grpcClients;
            _g3lsReportService = g3lsReportService;
            _awsService = awsService;
            _eventAggregator = eventAggregator;
            _logService = logService;

            _eventAggregator.GetEvent<CancelTestsEvent>().Subscribe(() =>
            {
                CancelTest();
            });

            // The machine reads and writes its state through CurrentState instead of holding it
            // internally.
            _state_machine = new StateMachine<State, Trigger>(()=>CurrentState, (State s) => CurrentState = s);
            // In Init, StopTest re-enters Init and so reloads the config through InitSystem, a
            // late TestDone is dropped, and Continue starts the run.
            _state_machine.Configure(State.Init)
                .PermitReentry(Trigger.StopTest)
                .Ignore(Trigger.TestDone)
                .Permit(Trigger.Continue, State.ExecutingSteps)
                .OnEntry(t => InitSystem());
            // The entry action starts the steps; when they end, OnEntryRunCurrentTest fires
            // TestDone or Error itself. CancelTest is permitted only here and goes straight to
            // Done without uploading.
            _state_machine.Configure(State.ExecutingSteps)
                .OnEntry(async () => await OnEntryRunCurrentTest())
                .Permit(Trigger.StopTest, State.Stopping)
                .Permit(Trigger.CancelTest, State.Done)
                .Permit(Trigger.TestDone, State.DataUpload)
                .Permit(Trigger.Error, State.DataUpload) // Go to DataUpload when error, as results need to be uploaded
                .Ignore(Trigger.Continue);
            // Once StopTestsEvent has been published, the steps finishing fires TestDone, which
            // moves on to upload. A second StopTest moves to upload at once without waiting.
            _state_machine.Configure(State.Stopping)
                .OnEntry(t => OnEntryStopping())
                .Permit(Trigger.StopTest, State.DataUpload)
                .Permit(Trigger.TestDone, State.DataUpload)
                .Permit(Trigger.Error, State.DataUpload)
                .Ignore(Trigger.Continue);
            // Late TestDone, Continue and StopTest are dropped here so the upload is not
            // interrupted; DataUploadDone or Error finishes in Done.
            _state_machine.Configure(State.DataUpload)
                .OnEntry(t => OnEntryDataUpload())
                .Ignore(Trigger.TestDone)
                .Ignore(Trigger.Continue)
                .Permit(Trigger.DataUploadDone, State.Done)
                .Permit(Trigger.Error, State.Done)
                .Ignore(Trigger.StopTest);
            // Continue from Done starts the next run directly in ExecutingSteps; Init is not
            // visited again.
            _state_machine.Configure(State.Done)
                .OnEntry(t => OnEntryDone())
                .Ignore(Trigger.TestDone)
                .Permit(Trigger.Continue, State.ExecutingSteps)
                .Ignore(Trigger.StopTest);

            InitSystem();
        }

        /// <summary>
        /// Builds the step tree from ConfigDir joined with SelectedConfigName and subscribes to its
        /// prompts. If loading throws, both messages are logged and Sequencer keeps its previous
        /// value, which is null if no load has yet succeeded.
        /// </summary>
        public void InitSystem()
        {
            Instructions = "Press Run to start test.";

            try
            {
                // Reset before each load so no path from an earlier run is left in place.
                Core.Settings.GlobalValues["BootFailuresLocalLogPath"] = "UNKNOWN";

                Sequencer = TaskConfig.Load(
                     Path.Combine(Core.Settings.GlobalValues["ConfigDir"], Core.Settings.GlobalValues["SelectedConfigName"]),
                                   _grpcClients,
                                   _g3lsReportService,
                                   _eventAggregator,
                                   _awsService
                                   );

                Sequencer.TaskPrompt += TaskPromptHandler;
            }
            catch (Exception e)
            {
                Log.Record(Log.LineViewLogLevel.Error,
                   Log.LineViewLogCategory.Internal,
                   "Config parse error or Missing file: " + Core.Settings.GlobalValues["ConfigDir"]);

                Log.Record(Log.LineViewLogLevel.Error, 
                    Log.LineViewLogCategory.Internal,
                    "Config exception: " + e.ToString());
            }
        }

        /// <summary>
        /// Reloads the config on every run, so each run gets a newly built step tree rather than
        /// the one used last time. A failed load is only logged, and the run continues with the
        /// previous Sequencer.
        /// </summary>
        public async Task StartTest(){
            _testStartDateTime = DateTime.Now;
            // Kept as the string "false" in the shared settings, not as a bool.
            Core.Settings.GlobalValues["HaveFailures"] = "false";

            Log.Record(Log.LineViewLogLevel.Trace,
                    Log.LineViewLogCategory.General,
                    "--------------------------------\r\nState Machine: Started Test\r\n");
          
            try
            {
                Sequencer = TaskConfig.Load(
                     Path.Combine(Core.Settings.GlobalValues["ConfigDir"], Core.Settings.GlobalValues["SelectedConfigName"]),
                                   _grpcClients,
                                   _g3lsReportService,
                                   _eventAggregator,
                                   _awsService
                                   );

                Sequencer.TaskPrompt += TaskPromptHandler;
            }
            catch (Exception e)
            {
                Log.Record(Log.LineViewLogLevel.Error,
                   Log.LineViewLogCategory.Internal,
                   "Config parse error or Missing file: " + Core.Settings.GlobalValues["ConfigDir"]);

                Log.Record(Log.LineViewLogLevel.Error,
                    Log.LineViewLogCategory.Internal,
                    "Config exception: " + e.ToString());
            }

            if (Core.Settings.GlobalValues.TryGetValue("ResultsFolder", out var resultsFolder))
            {
                // The suffixed path is written back to the shared setting. For example, "C:\res"
                // becomes "C:\res_" followed by the start time in TEST_TIME_FORMAT_STRING, and
                // PostProcess later reads it as the folder to upload.
                Core.Settings.GlobalValues["ResultsFolder"] = Core.Settings.GlobalValues["ResultsFolder"] + "_" + _testStartDateTime.ToString(Core.Constants.TEST_TIME_FORMAT_STRING);
            }
            else
            {
                // Without a results folder nothing can be kept or uploaded: the run does not start.
                Log.Record(Log.LineViewLogLevel.Error, Log.LineViewLogCategory.Internal, "Recipe sets no ResultsFolder: test not started");
                Instructions = "The recipe sets no ResultsFolder: test not started.";
                return;
            }

            // This setting is optional: it is suffixed like ResultsFolder when present, and its
            // absence does not stop the run.
            if (Core.Settings.GlobalValues.TryGetValue("VexosReportPath", out var filePath))
            {
                Core.Settings.GlobalValues["VexosReportPath"] = Core.Settings.GlobalValues["VexosReportPath"] + "_" + _testStartDateTime.ToString(Core.Constants.TEST_TIME_FORMAT_STRING);
            }

            Core.Settings.GlobalValues["Inspector"] = OperatorNameId;
            
            // Continue moves to ExecutingSteps only from Init or Done. The other states ignore it,
            // so pressing Run during a test changes no state, although the reload and the
            // suffixing above have already happened.
            await _state_machine.FireAsync(Trigger.Continue);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Runs the loaded steps, records the outcome and hands control back to the machine. A pass
        /// or fail result is only logged; both fire TestDone, and an exception fires Error, which
        /// also leads to DataUpload so partial results still get uploaded.
        /// </summary>
        public async Task OnEntryRunCurrentTest()
        {
                Log.Record(Log.LineViewLogLevel.Trace,
                    Log.LineViewLogCategory.General,
                    "State Machine: Run Test");

                Log.Record(Log.LineViewLogLevel.Trace, 
                    Log.LineViewLogCategory.General,
                    $"EOL Version: {Core.Constants.APP_VERSION_STRING}, Config: {Core.Settings.GlobalValues["SelectedConfigName"]}");

                Instructions = "";
                // Starts a fresh report keyed by the same start time string used for the folder
                // suffixes.
                _g3lsReportService.Reset(_testStartDateTime.ToString(Core.Constants.TEST_TIME_FORMAT_STRING));

            try
            {
                var result = await Sequencer.Run();
                Log.Record(Log.LineViewLogLevel.Info,
                        Log.LineViewLogCategory.Internal,
                        "Test Completed");

                                Log.Record(Log.LineViewLogLevel.Trace,
                        Log.LineViewLogCategory.Internal,
                        "Operator Name: " + this.OperatorNameId);

                if (result)
                {
                    Log.Record(Log.LineViewLogLevel.Info,
                            Log.LineViewLogCategory.Internal,
                            "Test Passed");
                }
                else
                {
                    Log.Record(Log.LineViewLogLevel.Info,
                            Log.LineViewLogCategory.Internal,
                            "Test Failed");
                }

                    // The state may have changed while the steps ran. TestDone moves
                    // ExecutingSteps or Stopping to DataUpload, and Done, reached by a cancel,
                    // ignores it.
                    _state_machine.Fire(Trigger.TestDone);
                }
                catch (Exception e)
                {
                    Log.Record(Log.LineViewLogLevel.Trace,
                            Log.LineViewLogCategory.General,
                            "State Machine Sequencer Exception! ex = \r" + e.ToString());

                    _state_machine.Fire(Trigger.Error);
                }
        }

        /// <summary>
        /// Wraps each step prompt in new arguments whose callbacks first dequeue it and then call
        /// the original callback, so the queue has moved on before the step resumes. Four shapes
        /// are handled: string input or plain confirmation, each with or without a cancel button.
        /// AskStopTest and the upload warning also pass through here.
        /// </summary>
        public void TaskPromptHandler(object sender, TaskPromptEventArgs args)
        {
            if (args.StringInput)
            {
                if (args.CancelButtonVisible)
                {
                    PromptEnqueue(new TaskPromptEventArgs(

                        (s) =>
                        {
                            PromptDequeue();

                            args.OnSendValue(s);
                        },

                        args.Instructions,
                        args.ConfirmButtonText,
                        () =>
                        {
                            PromptDequeue();

                            args.OnCancel();
                        },
                        args.CancelButtonText,
                        args.CancelButtonVisible
                        ));
                }
                else
                {
                    // Uses the overload that takes the original arguments together with the new
                    // send callback.
                    TaskPromptEventArgs wrapped = new TaskPromptEventArgs(
                        (s) =>
                        {
                            PromptDequeue();

                            args.OnSendValue(s);
                        },
                        args
                       );

                    PromptEnqueue(wrapped);
                }
            }
            else
            {
                if (args.CancelButtonVisible)
                {
                    PromptEnqueue(new TaskPromptEventArgs(

                        () =>
                        {
                            PromptDequeue();

                            args.OnConfirmed();
                        },

                        args.Instructions,
                        args.ConfirmButtonText,
                        () =>
                        {
                            PromptDequeue();

                            args.OnCancel();
                        },
                        args.CancelButtonText
                        ));
                }
                else
                {
                    PromptEnqueue(new TaskPromptEventArgs(

                        () =>
                        {
                            PromptDequeue();

                            args.OnConfirmed();
                        },

                        args.Instructions,
                        args.ConfirmButtonText
                        ));
                }
            }
        }

        /// <summary>
        /// Publishes StopTestsEvent so running steps can wind down; the state stays Stopping until
        /// they finish and TestDone arrives.
        /// </summary>
        public void OnEntryStopping()
        {
                Log.Record(Log.LineViewLogLevel.Trace, 
                    Log.LineViewLogCategory.General, 
                    "State Machine: Stopping");

                _eventAggregator.GetEvent<StopTestsEvent>().Publish();

                Instructions = "Waiting for tests to stop.";

                // Replacing the queue drops every pending prompt at once, and the notification
                // makes the view show no prompt.
                _prompt = new Queue<TaskPromptEventArgs>();
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Prompt"));            
        }

        /// <summary>
        /// Entry action for DataUpload. The order matters: the end time is taken first, then
        /// reporting stops, PostProcess fills the header and names, logging is redirected, and
        /// S3ArtifactsSend adds artifact URIs to the report before the report is serialized and
        /// sent. Any exception shows a warning prompt and sets the flag. Either way, the running
        /// flag is cleared and DataUploadDone moves the machine to Done.
        /// </summary>
        public async void OnEntryDataUpload()
        {
            _eventAggregator.GetEvent<AwsUploadRunningEvent>().Publish(true);
            var errorDuringUpload = false;

            try
            {
                _testEndDateTime = DateTime.Now;

                Log.Record(Log.LineViewLogLevel.Trace,
                          Log.LineViewLogCategory.General,
                          "State Machine: Data Upload Started");

                _g3lsReportService.StepDataReporter.StopReporting();
                PostProcess();
                // Log output is redirected to temp.log before the results folder is read for
                // upload.
                _logService.ChangeLogDir("temp.log");

                await S3ArtifactsSend();
                await WritePbFileToDiskAndDynamoDb();
            }
            catch (Exception e)
            {
                Log.Record(Log.LineViewLogLevel.Error, 
                    Log.LineViewLogCategory.Aws,
                    "AWS Upload Exception: " + e.ToString());

                TaskPromptHandler(this, new TaskPromptEventArgs(
                        () =>
                        {
                            return;
                        },
                        "WARNING - AWS Upload Of EolReport Failed for: " + _testFriendlyName,
                        "Ok - I'll report this to my supervisor!",
                        () =>
                        {
                            return;
                        }
                    ));

                errorDuringUpload = true;
            }

            _eventAggregator.GetEvent<AwsUploadRunningEvent>().Publish(false);
            _state_machine.Fire(Trigger.DataUploadDone);

            // Set after the move to Done, so this message stands as the final instruction, because
            // OnEntryDone does not change Instructions.
            if (errorDuringUpload)
            {
                Instructions = "WARNING! Uploading results to AWS FAILURE - See Logs!";
            }
            else
            {
                Instructions = "Test has stopped. Press Run to Start.";
            }
        }

        /// <summary>
        /// Builds one dimension list from the report header and shares it across every record,
        /// timestamping all records with the report's start time in seconds, which PostProcess
        /// sets. Each test result with a non-null Result gives two records, its value and its key
        /// plus ".passed", and one AllTestsPass record follows. For example, three results with
        /// values give seven records.
        /// </summary>
        private async Task UploadTimestreamDb()
        {
            List<Dimension> dimensions = new List<Dimension> 
                {new Dimension{ Name = "hubSerial", Value = _g3lsReportService.EolReport.G3LsHubSerial},
                new Dimension{ Name = "AssemblySerial", Value = _g3lsReportService.EolReport.AssemblySerial},
                new Dimension{ Name = "EolMachineId", Value = _g3lsReportService.EolReport.EolMachineId},
                new Dimension{ Name = "EolRecipeName", Value = _g3lsReportService.EolReport.EolRecipeName},
                new Dimension{ Name = "EolSoftwareVersion", Value = _g3lsReportService.EolReport.EolSoftwareVersion},
                new Dimension{Name = "AllTestsPass", Value = _g3lsReportService.EolReport.AllTestsPass.ToString()},
                new Dimension{Name = "PcId", Value = _g3lsReportService.EolReport.EolEquipment.PcId}};
            String timestreamTime = _g3lsReportService.EolReport.Timestamp.Seconds.ToString();

            List<Record> records = new List<Record>();

            foreach (var test_result in _g3lsReportService.EolReport.TestResults)
            {
                if (test_result.Value.Result != null)
                {
                    Value result = test_result.Value.Result;

                    Record testResult = new Record
                    {
                        Version = 1,
                        Dimensions = dimensions,
                        MeasureName = test_result.Key,
                        TimeUnit = TimeUnit.SECONDS,
                        Time = timestreamTime
                    };
                    // Numbers become DOUBLE and bools become BOOLEAN written as "true" or "false".
                    // All other kinds use StringValue as VARCHAR, which protobuf returns as "" for
                    // non-string kinds. A string containing True, true, False or false anywhere,
                    // such as "not true", is typed BOOLEAN with its text left unchanged.
                    switch (result.KindCase)
                    {
                        case Value.KindOneofCase.NumberValue:
                            testResult.MeasureValue = result.NumberValue.ToString();
                            testResult.MeasureValueType = MeasureValueType.DOUBLE;
                            break;
                        case Value.KindOneofCase.BoolValue:
                            testResult.MeasureValue = test_result.Value.Result.BoolValue ? "true" : "false";
                            testResult.MeasureValueType = MeasureValueType.BOOLEAN;
                            break;
                        default:
                            testResult.MeasureValue = result.StringValue;
                            testResult.MeasureValueType = MeasureValueType.VARCHAR;
                            if (testResult.MeasureValue.Contains("True") ||
                                testResult.MeasureValue.Contains("true") ||
                                testResult.MeasureValue.Contains("False") ||
                                testResult.MeasureValue.Contains("false"))
                            {
                                testResult.MeasureValueType = MeasureValueType.BOOLEAN;
                            }
                            break;
                    }
                    records.Add(testResult);
                    Record testPasse = new Record
                    {
                        Version = 1,
                        Dimensions = dimensions,
                        MeasureName = test_result.Key + TIMESTREAM_RECORD_PASSED_KEY,
                        TimeUnit = TimeUnit.SECONDS,
                        Time = timestreamTime,
                    };
                    // The pass record is the inverse of TestFailure, written as capitalised
                    // "False" or "True".
                    testPasse.MeasureValue = test_result.Value.TestFailure ? "False" : "True";
                    testPasse.MeasureValueType = MeasureValueType.BOOLEAN;
                    records.Add(testPasse);
                }            
            }
            Record allTestsPass = new Record
            {
                Version = 1,
                Dimensions = dimensions,
                MeasureName = "AllTestsPass",
                TimeUnit = TimeUnit.SECONDS,
                Time = timestreamTime,
            };
            allTestsPass.MeasureValue = _g3lsReportService.EolReport.AllTestsPass? "true": "false";
            allTestsPass.MeasureValueType = MeasureValueType.BOOLEAN;
            records.Add(allTestsPass);

            await _awsService.UploadToTimestreamDb(records);
        }

        /// <summary>
        /// Resets the serial to a placeholder so the next run does not carry the old serial into
        /// its report. It also drops any queued prompts and asks for manufacturing info to be
        /// refreshed.
        /// </summary>
        public void OnEntryDone()
        {
            Log.Record(Log.LineViewLogLevel.Trace, 
                Log.LineViewLogCategory.General, 
                "State Machine: Test Done" );

            Core.Settings.GlobalValues["HubSerialNumber"] = "G3lsSerialUnknown";
            _prompt = new Queue<TaskPromptEventArgs>();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Prompt"));

            _eventAggregator.GetEvent<UpdateManufacturingInfoEvent>().Publish();
        }

        /// <summary>
        /// Init re-enters and reloads the config, ExecutingSteps moves to Stopping, Stopping moves
        /// straight to upload, and DataUpload and Done ignore the trigger. The upload-running flag
        /// is published as false in every case.
        /// </summary>
        public void StopTest()
        {
            _state_machine.Fire(Trigger.StopTest);
            _eventAggregator.GetEvent<AwsUploadRunningEvent>().Publish(false);
        }

        /// <summary>
        /// Always broadcasts stop and clears prompts, but only ExecutingSteps accepts CancelTest.
        /// CanFire keeps other states from rejecting it, and moving to Done skips the data upload.
        /// </summary>
        public void CancelTest()
        {
            Log.Record(Log.LineViewLogLevel.Trace, 
                Log.LineViewLogCategory.General, 
                "State Machine: Canceling");

            _eventAggregator.GetEvent<StopTestsEvent>().Publish();

            Instructions = "Canceled Tests";

            _prompt = new Queue<TaskPromptEventArgs>();
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Prompt"));

            if (_state_machine.CanFire(Trigger.CancelTest))
            {
                _state_machine.Fire(Trigger.CancelTest);
            }
        }

        /// <summary>
        /// Queues a confirmation prompt behind any pending ones; only the confirm answer calls
        /// StopTest, and cancel just removes the prompt.
        /// </summary>
        public void AskStopTest()
        {
            TaskPromptHandler(this, new TaskPromptEventArgs(
                () =>
                {
                    StopTest();
                },
                "Are you sure you want to stop all tests?",
                "Yes",
                () =>
                {
                    return;
                }
                ));
        }

        /// <summary>
        /// Acts only when SelectedConfigName differs from the name last seen, then stops and
        /// reloads. From Init, the re-entry caused by StopTest already runs InitSystem, so the
        /// config is loaded by both calls.
        /// </summary>
        public void HaveReturned()
        {
            if (_current_config != (string)Core.Settings.GlobalValues["SelectedConfigName"])
            {
                _current_config = (string)Core.Settings.GlobalValues["SelectedConfigName"];

                _state_machine.Fire(Trigger.StopTest);
                InitSystem();
            }
        }

        /// <summary>
        /// Writes the report as protobuf JSON to the results folder, reads it back, and re-indents
        /// it through Newtonsoft. It overwrites the file with the indented text and uploads that
        /// same text, so the file and the upload match.
        /// </summary>
        public async Task WritePbFileToDiskAndDynamoDb()
       {
            Log.Record(Log.LineViewLogLevel.Trace, 
                Log.LineViewLogCategory.Aws, 
                "Begin AWS DynamoDB Upload of EolReport for test: " + _testFriendlyName);

            // The name comes from PostProcess, e.g. results folder + "\" + serial_starttime +
            // TEST_PB_FILE_SUFFEX.
            string pbFileName = _testResultsFolderPath + "\\" + _testFriendlyName + Core.Constants.TEST_PB_FILE_SUFFEX;

            // Passing true sets formatDefaultValues, so fields at their default values, such as
            // false or 0, still appear in the JSON.
            JsonFormatter formatter = new JsonFormatter(new JsonFormatter.Settings(true));

            System.IO.TextWriter writer = new StreamWriter(pbFileName);
            formatter.Format(_g3lsReportService.EolReport, writer);
            writer.Close();

            StreamReader reader = new StreamReader(pbFileName);

            Log.Record(Log.LineViewLogLevel.Trace,
                Log.LineViewLogCategory.Aws,
                "Saved EolReport to local disk at: " + pbFileName);

            string jsonPbText = reader.ReadToEnd();
            reader.Close();

            var jsonObject = JsonConvert.DeserializeObject(jsonPbText);
            string jsonPbTextFormatted = JsonConvert.SerializeObject(jsonObject, Formatting.Indented);

            StreamWriter writer2 = new StreamWriter(pbFileName);
            writer2.Write(jsonPbTextFormatted);
            writer2.Close();

            await _awsService.UploadToHubFunctionalTable(jsonPbTextFormatted);

            Log.Record(Log.LineViewLogLevel.Trace,
                Log.LineViewLogCategory.Aws,
                "AWS DynamoDB Upload of EolReport completed...");
       }

        private async Task S3ArtifactsSend()
        {
            string HUB_FUNCTIONAL_S3_FOLDER_NAME = "hub-functional";
            Log.Record(Log.LineViewLogLevel.Trace,
                    Log.LineViewLogCategory.Aws,
                    "Begin AWS S3 Artifacts Send for test: " + _testFriendlyName);

            String[] artifactFiles = Directory.GetFiles(_testResultsFolderPath, "*", SearchOption.AllDirectories);

            // Send artifacts to S3 bucket
            for (int aIdx = 0; aIdx < artifactFiles.Length; aIdx ++)
            {
                Log.Record(Log.LineViewLogLevel.Trace,
                    Log.LineViewLogCategory.Aws,
                    "AWS S3 Send: " + artifactFiles[aIdx]);

                await _awsService.SendToS3(artifactFiles[aIdx], HUB_FUNCTIONAL_S3_FOLDER_NAME + "/" + _testFriendlyName, Path.GetFileName(artifactFiles[aIdx]));

                FileUri fileUri = new FileUri
                {
                    Type = FileTypeEnum.FileTypeSetUpImages
                };

                fileUri.Uri.Add(_awsService.GetS3BucketRootUrl() + HUB_FUNCTIONAL_S3_FOLDER_NAME + "/" + _testFriendlyName + "/" + Path.GetFileName(artifactFiles[aIdx]));

                _g3lsReportService.EolReport.TestArtifacts.Add(fileUri);

                Log.Record(Log.LineViewLogLevel.Trace,
                    Log.LineViewLogCategory.Aws,
                    "AWS S3 Send Completed...");
            }

            Log.Record(Log.LineViewLogLevel.Trace,
                Log.LineViewLogCategory.Aws,
                "AWS S3 Send All Artifacts Transferred...");
        }

        /// <summary>
        /// Fills the report header from the shared settings, the hub and the test results. Any
        /// exception is logged as a warning and swallowed, so the fields after the failing line
        /// stay unset while the upload goes on; for example, if GetManufacturingInfo throws, the
        /// equipment and AllTestsPass are not set.
        /// </summary>
        private void PostProcess()
        {
            try
            {
                Log.Record(Log.LineViewLogLevel.Trace,
                       Log.LineViewLogCategory.General,
                       "Begin Post Processing...");

                Core.Settings.GlobalValues["BootFailuresLocalLogPath"] = "UNKNOWN";

                _g3lsReportService.EolReport.Timestamp = _testStartDateTime.ToUniversalTime().ToTimestamp(); ;
                _g3lsReportService.EolReport.TimestampEnd = _testEndDateTime.ToUniversalTime().ToTimestamp();
                _g3lsReportService.EolReport.G3LsHubSerial = Core.Settings.GlobalValues["HubSerialNumber"];

                // Built before the hub call, so it is already set even if a later line throws.
                _testFriendlyName = _g3lsReportService.EolReport.G3LsHubSerial + "_" + _testStartDateTime.ToString(Core.Constants.TEST_TIME_FORMAT_STRING);
                _testResultsFolderPath = Core.Settings.GlobalValues["ResultsFolder"].ToString();                

                _g3lsReportService.EolReport.EolMachineId = Core.Settings.PcId;
                _g3lsReportService.EolReport.OperatorNameId = OperatorNameId;

                _g3lsReportService.EolReport.EolSoftwareVersion = Core.Constants.APP_VERSION_STRING;
                _g3lsReportService.EolReport.EolRecipeName = Core.Settings.GlobalValues["SelectedConfigName"];

                _g3lsReportService.EolReport.AssemblySerial = Core.Settings.GlobalValues["HubSerialNumber"];

                _g3lsReportService.EolReport.HubMfgInfo = _grpcClients.HubInterface
                                                                        .GetManufacturingInfo(new Torbenia.G3Ls.GetManufacturingInfoRequest())
                                                                        .ManufacturingInfo;

                // This overwrites the APP_VERSION_STRING value set above with the entry assembly's
                // file version, and that is the value the report keeps.
                _g3lsReportService.EolReport.EolSoftwareVersion = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion;

                EolEquipment localEquip = new EolEquipment();
                localEquip.PcId = Core.Settings.PcId;

                _g3lsReportService.EolReport.EolEquipment = localEquip;

                // Starts true and turns false if any result has TestFailure, so a report with no
                // results counts as all passed.
                bool allPass = true;

                foreach (EolTestResult testResult in _g3lsReportService.EolReport.TestResults.Values)
                {
                    if (testResult.TestFailure)
                    {
                        allPass = false;
                    }
                }

                _g3lsReportService.EolReport.AllTestsPass = allPass;

                Log.Record(Log.LineViewLogLevel.Trace,
                       Log.LineViewLogCategory.Aws,
                       "PostProcess Finished...");
            }
            catch (Exception ex)
            {
                Log.Record(Log.LineViewLogLevel.Warn,
                       Log.LineViewLogCategory.Aws,
                       "PostProcess Exception: " + ex.ToString());
            }
        }
    }
}
