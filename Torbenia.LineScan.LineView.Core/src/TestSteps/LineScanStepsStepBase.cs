/*
 * Base class for steps in a test graph, plus a string-matching check. StepBase.Run drives one
 * step: an optional RunBefore step, then up to NumTries tries. Each try may reset, run
 * RunBeforeRetry, ask the operator to confirm, call the subclass's RunStep, record an
 * EolTestResult keyed by NameSpace, and branch to RunAfterPass or RunAfterFail; RunAfter follows
 * at the end. Subclasses supply RunStep, FailReason and optionally ResetThis. Steps share state
 * through Settings.GlobalValues, and a stop event cancels every constructed step.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Torbenia.G3Ls.Eol;

namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    /// <summary>
    /// Raised through OnTaskPrompt. The args carry a callback that resumes the step waiting in
    /// ConfirmWithInstructions.
    /// </summary>
    public delegate void TaskPromptEvent(StepBase sender, TaskPromptEventArgs e);

    public abstract class StepBase : IStep, INotifyPropertyChanged
    {
        // event for confirming a step
        public event TaskPromptEvent TaskPrompt;

        // Log and report services
        protected G3lsReportService _g3lsReportService;
        protected Prism.Events.IEventAggregator _eventAggregator;

        // Previous failures
        protected string _hadFailures;

        // manual run cancellation
        protected CancellationToken _cancellationToken;
        /// <summary>
        /// Created once per step. Its token is the one checked by Run, ConfirmWithInstructions and
        /// the subclasses' FailReason.
        /// </summary>
        private CancellationTokenSource _cts = new CancellationTokenSource();


        #region Steps

        /// <summary>
        /// Reads the NameSpace attribute into Name and NameBase. RunIfParentFailed defaults to
        /// false, and Required defaults to true, so ContinueOnFail is false unless Required is set
        /// to false.
        /// </summary>
        public StepBase(XElement element, G3lsReportService g3lsReportService, Prism.Events.IEventAggregator ea)
        {
            string name = Elements.GetAttribute<string>(element, "NameSpace");
            Name = name;
            NameBase = (GlobalParseString)name;
            this.RunIfParentFailed = Elements.GetAttribute<bool>(element, "RunIfParentFailed", false);
            this._continueOnFail = !Elements.GetAttribute<bool>(element, "Required", true);
            _g3lsReportService = g3lsReportService;
            _eventAggregator = ea;

            // On a stop the token is cancelled, and a step still Inactive is shown as Skipped; a
            // step already running or finished keeps its status.
            _cancellationToken = _cts.Token;
            // Subscribe to EOL Step Stop Event (from step results dialog box)
            _eventAggregator.GetEvent<Events.StopTestsEvent>().Subscribe(() => { _cts.Cancel(); if (Status == TestStatus.Inactive) { Status = TestStatus.Skipped; } });
        }

        /// <summary>
        /// Lets the flow go on after a failed RunStep, but Status stays Failed, so the report still
        /// records the failure.
        /// </summary>
        private bool _continueOnFail;
        // If step fails, continue testing as if it passed
        public bool ContinueOnFail { get => _continueOnFail; set { if (value != _continueOnFail) { _continueOnFail = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("ContinueOnFail")); } } }

        private string _name;
        // Name of the test
        public string Name { get => _name; set { if (value != _name) { _name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name")); } } }

        private GlobalParseString _short_description = (GlobalParseString)"";
        // Short description of test
        public virtual GlobalParseString ShortDescription
        {
            get { return _short_description; }
            set
            {
                if (value != _short_description)
                {
                    _short_description = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("ShortDescription"));
                }
            }
        }
        // Longer description of test
        public virtual GlobalParseString LongDescription { get { return ShortDescription; } }

        private bool _visible = true;
        // Whether to display the test
        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (value != _visible)
                {
                    _visible = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Visible"));
                }
            }
        }

        // Is this the root (top) of the graph or test structure?
        public bool IsRoot { set; get; }

        /// <summary>
        /// The default of 1 means one try. RetryOnPass defaults to true, so a step with NumTries 3
        /// runs three times even when every try passes, unless RetryOnPass is false.
        /// </summary>
        private int _num_tries = 1;
        // Number of restarts a test can do if it fails
        public int NumTries { get => _num_tries; set { if (value != _num_tries) { _num_tries = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("NumTries")); } } }

        /// <summary>
        /// Read by InternalStep.getDirName to decide whether an existing results folder gets a
        /// numbered sibling.
        /// </summary>
        private bool _triesUseNewFolder;
        public bool TriesUseNewFolder { get { return _triesUseNewFolder; } set { if (value != _triesUseNewFolder) { _triesUseNewFolder = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("TriesUseNewFolder")); } } }

        // If this step fails, should we still RunAfter
        public bool RunIfParentFailed { set; get; }

        // Does the step keep trying after it has passed?
        public bool RetryOnPass = true;

        // List of Sub Tests held by this test
        IEnumerable<IStep> _sub_steps = new List<IStep>();
        public virtual IEnumerable<IStep> SubSteps
        {
            get => _sub_steps;
            set
            {
                if (_sub_steps != value)
                {
                    _sub_steps = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("SubSteps"));
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when the value actually changes; only the step itself and
        /// subclasses can set it.
        /// </summary>
        private TestStatus _status;
        // Current test progress & results
        public TestStatus Status
        {
            get => _status;
            protected set { if (value != _status) { _status = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Status")); } }
        }

        // If inactive, are we passing?
        public bool Passing { get => (Status == TestStatus.Passed); }

        // Test Notes, key:value pairs
        public string Notes { get; protected set; }

        // Used to be able to view this step in the XML
        public string StepID { get; set; }

        // Name before global strings are evaluated
        public GlobalParseString NameBase { get; set; }

        // Alternate test name for at-a-glance view of results (e.g.  distance, count, etc)
        public GlobalParseString NameSpace { get; set; }

        // if this test fails or is restarted, what is the previous skipped test?
        public IStep RunBefore { set; get; }

        // if this test fails or is restarted, what is the previous skipped retry test?
        public IStep RunBeforeRetry { set; get; }

        // if this test fails, what is the next run test?
        public IStep RunAfterFail { set; get; }

        // if this test passes, what is the next run test?
        public IStep RunAfterPass { set; get; }

        // regardless or pass/fail, what is the next step?
        public IStep RunAfter { set; get; }

        // flag to indicate if the test runs a confirm step before execution begins
        public Tuple<bool, GlobalParseString> ConfirmOnStart { get; set; } = new Tuple<bool, GlobalParseString>(false, (GlobalParseString)"");
        // flag to indicate if the test runs a confirm step when finished execution
        public Tuple<bool, GlobalParseString> ConfirmOnEnd { get; set; } = new Tuple<bool, GlobalParseString>(false, (GlobalParseString)"");

        // Run test code here
        public async Task<bool> Run()
        {
            // taskFailed carries the outcome through every stage. RunBefore, RunBeforeRetry, the
            // start confirmation, RunStep, RunAfterPass and RunAfter can change it; RunAfterFail
            // cannot.
            bool taskFailed = false;

            // Snapshot of the failure flag before this step runs. ResetThis restores it, so a
            // retry starts without the failures recorded by the earlier try.
            _hadFailures = (string)Settings.GlobalValues["HaveFailures"];

            if (RunBefore != null)
            {
                // If RunBefore fails, no try runs, and the else branch below records the step as
                // Failed, or as Passed when ContinueOnFail is set.
                taskFailed = !await RunBefore.Run();
                Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, NameSpace + " StepBase.Run() RunBefore " + (taskFailed ? "failed" : "passed"));
            }

            if (!taskFailed)
            {
                for (int tryNum = 0; tryNum < NumTries; ++tryNum)
                {
                    // The zero-based try number is published as a global keyed by Name; e.g.
                    // "X.TryNum" is "0" on the first try and "1" on the first retry.
                    Settings.GlobalValues[Name + ".TryNum"] = (GlobalParseString)tryNum.ToString();
                    Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, NameSpace + " StepBase.Run() tryNum=" + tryNum.ToString());
                    if (tryNum > 0)
                    {
                        // If we're retrying, first reset all the Steps
                        Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, NameSpace + " StepBase.Run() Reset()");
                        // Reset puts this step and all SubSteps back to Inactive and runs
                        // ResetThis, which restores HaveFailures. taskFailed is cleared so the new
                        // try is not blocked by the last one.
                        Reset();
                        taskFailed = false;
                    }

                    if (tryNum > 0 && RunBeforeRetry != null)
                    {
                        taskFailed = !await RunBeforeRetry.Run();
                        Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, NameSpace + " StepBase.Run() RunBeforeRetry " + (taskFailed ? "failed" : "passed"));
                    }

                    // confirm a test before executing it
                    if (!taskFailed && ConfirmOnStart.Item1)
                    {
                        // Fails only if a stop cancels the operator prompt. With no TaskPrompt
                        // subscriber the confirmation passes at once.
                        taskFailed = !await ConfirmWithInstructions((string)ConfirmOnStart.Item2);
                        Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, NameSpace + " StepBase.Run() ConfirmWithInstructions " + (taskFailed ? "failed" : "passed"));
                    }

                    if (!taskFailed)
                    {
                        // Now, actually run the test
                        if (!await RunStep() && !ContinueOnFail) // Step returns false on fail
                        {
                            taskFailed = true;
                        }

                        // With ContinueOnFail, a failed RunStep still logs as passed here, while
                        // Status, and so the report, shows Failed.
                        if (taskFailed == false)
                        {
                            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, NameSpace + " StepBase.Run() RunStep() passed");
                        }
                        else
                        {
                            Log.Record(Log.LineViewLogLevel.WARNING, Log.LineViewLogCategory.GENERAL, NameSpace + " StepBase.Run() RunStep() failed: " + FailReason);
                        }
                    }
                    else
                    {
                        // Also reached when the start confirmation was cancelled, not only when
                        // RunBeforeRetry failed.
                        Status = TestStatus.Failed;
                        Log.Record(Log.LineViewLogLevel.WARNING, Log.LineViewLogCategory.GENERAL, NameSpace + " StepBase.Run() not run (RunBeforeRetry failed)");
                    }
                    // The result follows Passing, which is derived from Status, not from
                    // taskFailed. It is written under NameSpace on every try, so the report keeps
                    // the last try's result.
                    Torbenia.G3Ls.Eol.EolTestResult result = new EolTestResult();
                    result.TestFailure = !Passing;
                    result.UsesRangeCheck = false;
                    if (!Passing)
                    {
                        result.TestFailureReason = FailReason;
                    }
                    if (Notes != null)
                    {
                        result.Notes = Notes;
                    }
                    _g3lsReportService.EolReport.TestResults[(string)NameSpace] = result;

                    // confirm a step after executing it before moving on
                    if (!taskFailed && ConfirmOnEnd.Item1)
                    {
                        // The outcome of the end confirmation is ignored; a stop during it is
                        // caught by the cancellation check at the end of the loop.
                        await ConfirmWithInstructions((string)ConfirmOnEnd.Item2);
                    }

                    if (!taskFailed && RunAfterPass != null)
                    {
                        // This step shows Running while the follow-up step runs, then gets its own
                        // result back. The follow-up's outcome replaces taskFailed, so a failing
                        // RunAfterPass makes this try count as failed and can lead to a retry.
                        TestStatus prevStatus = _status;
                        Status = TestStatus.Running;
                        taskFailed = !await RunAfterPass.Run();
                        Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, NameSpace + " StepBase.Run() RunAfterPass " + (taskFailed ? "failed" : "passed"));
                        Status = prevStatus;
                    }
                    else if (taskFailed && RunAfterFail != null)
                    {
                        // RunAfterFail's own outcome is discarded, and taskFailed stays true.
                        TestStatus prevStatus = _status;
                        Status = TestStatus.Running;
                        await RunAfterFail.Run();
                        Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, NameSpace + " StepBase.Run() RunAfterFail");
                        Status = prevStatus;
                    }
                    // if we pass and shouldn't retry, or we're told to stop, don't go again
                    if ((!taskFailed && !RetryOnPass) || _cancellationToken.IsCancellationRequested)
                        break;
                }
            }
            else
            {
                // Reached only when RunBefore failed.
                Status = ContinueOnFail ? TestStatus.Passed : TestStatus.Failed;
                Torbenia.G3Ls.Eol.EolTestResult result = new EolTestResult();
                result.TestFailure = !Passing;
                result.UsesRangeCheck = false;
                if (!Passing)
                {
                    result.TestFailureReason = FailReason;
                }
                if (Notes != null)
                {
                    result.Notes = Notes;
                }
                _g3lsReportService.EolReport.TestResults[(string)NameSpace] = result;
            }
            if (RunAfter != null)
            {
                // After a failure, RunAfter runs only if it opts in with RunIfParentFailed. Its
                // outcome becomes this step's outcome, so a passing RunAfter makes Run return true
                // even after this step failed.
                if (!taskFailed || RunAfter.RunIfParentFailed)
                {
                    TestStatus prevStatus = _status;
                    Status = TestStatus.Running;
                    taskFailed = !await RunAfter.Run();
                    Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, NameSpace + " StepBase.Run() RunAfter " + (taskFailed ? "failed" : "passed"));
                    Status = prevStatus;
                }
            }

            if (taskFailed)
            {
                // This is the only place in Run that sets the flag to "true"; it returns to an
                // earlier value only through ResetThis restoring the snapshot.
                Settings.GlobalValues["HaveFailures"] = (GlobalParseString)"true";
            }

            // Added on every call to Run, including calls where RunBefore failed and no try ran.
            _g3lsReportService.StepDataReporter.Add(this);
            return !taskFailed;
        }
        // Reset before running the test
        public void Reset()
        {
            // Resets in this order: this step's status, then the full Reset of each sub-step, then
            // the subclass's ResetThis.
            Status = TestStatus.Inactive;
            foreach (IStep s in SubSteps)
            {
                s.Reset();
            }
            ResetThis();
        }

        // Wait for confirmation from user to continue
        protected async Task<bool> ConfirmWithInstructions(string instructions)
        {
            // The prompt's callback completes this source with true. The cancellation registration
            // cancels it instead, which makes the await throw so the method returns false.
            TaskCompletionSource<bool> pauseConfirmed = new TaskCompletionSource<bool>();

            // If nobody handles TaskPrompt, the step does not wait and counts as confirmed.
            if (OnTaskPrompt(new TaskPromptEventArgs(() => { pauseConfirmed?.TrySetResult(true); }, instructions, "Continue")))
            {
                // If the token is already cancelled, the callback runs at once. Disposing the
                // registration after the wait detaches it.
                using (_cancellationToken.Register(() => { pauseConfirmed.TrySetCanceled(); }))
                {
                    try
                    {
                        await pauseConfirmed.Task;
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        protected virtual void ResetThis()
        {
            // Restores HaveFailures to the value captured at the start of Run. The overrides shown
            // clear their own state and then call this.
            Settings.GlobalValues["HaveFailures"] = (GlobalParseString)_hadFailures;
        }
        protected abstract Task<bool> RunStep();

        // Name of the test, used by gui to show it has failed
        public override string ToString() { return Name; }

        #endregion Steps
        #region Events

        protected bool OnTaskPrompt(TaskPromptEventArgs args)
        {
            TaskPrompt?.Invoke(this, args);
            // Handlers run synchronously before this returns, so a handler may complete the
            // confirmation before the caller starts awaiting it. The return value says whether
            // anyone was subscribed.
            return TaskPrompt != null && TaskPrompt.GetInvocationList().Length > 0;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public abstract string FailReason { get; }

        #endregion Events
    }

    /// <summary>
    /// Passes when the token equals the required value, or when no value is required, and keeps the
    /// token as LastValue.
    /// </summary>
    public class StringCheck : PassCheck
    {
        public StringCheck(string name, GlobalParseString nameBase, GlobalParseString nameSpace, G3lsReportService g3lsReportService, string requiredValue, string requiredValueGlobalKey, bool passOnInactive = false) : 
            base(name, nameBase, nameSpace, passOnInactive, g3lsReportService) 
        {
            _requiredValue = requiredValue;
            _requiredValueGlobalKey = requiredValueGlobalKey;
        }

        /// <summary>
        /// A non-empty _requiredValueGlobalKey names a global whose value replaces _requiredValue
        /// at every check.
        /// </summary>
        string _requiredValue, _requiredValueGlobalKey;

        public override string FailReason
        {
            get
            {
                if(Passing)
                {
                    return null;
                }
                else
                {
                    // ResetThis sets LastValue to "", not null, so a check that fails after a
                    // reset reports the missing-value message.
                    if (LastValue != null)
                    {
                        return "Missing Required Value \"" + _requiredValue + "\" for key \"" + Name + "\"";
                    }
                    else if (LastValue == null)
                    {
                        return "No value for key \"" + Name + "\"";
                    }
                    else
                    {
                        return "Unknown fail reason, error in GUI code";
                    }
                }
            }
        }

        protected override void ResetThis()
        {
            LastValue = "";
            base.ResetThis();
        }

        public string LastValue { get; private set; }

        /// <summary>
        /// Example: with global "K" holding "A", token "A" passes and "B" fails. If "K" is not in
        /// the globals, the key text "K" itself becomes the required value. An empty required value
        /// accepts any token, and the looked-up value stays in _requiredValue for later calls.
        /// </summary>
        public override bool _internal_CheckToken(string token)
        {
            if (_requiredValueGlobalKey != "")
            {
                GlobalParseString val;
                if (Settings.GlobalValues.TryGetValue(_requiredValueGlobalKey, out val))
                {
                    _requiredValue = (string)val;
                }
                else
                {
                    _requiredValue = _requiredValueGlobalKey;
                }
            }
            bool pass = (_requiredValue == "" || _requiredValue == token);
            LastValue = token;
            Status = pass ? TestStatus.Passed : TestStatus.Failed;
            return pass;
        }
        /// <summary>
        /// Reports the last token as a string value, with no range check.
        /// </summary>
        protected override Torbenia.G3Ls.Eol.EolTestResult TestResult()
        {
            Torbenia.G3Ls.Eol.EolTestResult result = new Torbenia.G3Ls.Eol.EolTestResult();
            result.UsesRangeCheck = false;
            result.Result = new Google.Protobuf.WellKnownTypes.Value();
            result.Result.StringValue = this.LastValue;
            return result;
        }

        public override GlobalParseString LongDescription
        {
            get
            {
                // The second field prints the negation of _pass_on_inactive as a boolean, not the
                // required value.
                return (GlobalParseString)string.Format("Value: {0}\nRequired: {1}", LastValue, !_pass_on_inactive);
            }
        }

        public override string ToString()
        {
            return (string)LongDescription;
        }

        public override string ToCSV()
        {
            GlobalParseString hubSerialGlobal;
            if (!Settings.GlobalValues.TryGetValue("HubSerialNumber", out hubSerialGlobal))
            {
                hubSerialGlobal = new GlobalParseString("");
            }
            // Builds one CSV row. The columns are the hub serial (empty if that global is unset),
            // StepID, Name, and PASS only when Status is Passed or FAIL for any other status. They
            // are followed by the last token, the type tag STRING and five empty trailing fields.
            return string.Format("{0},{1},{2},{3},{4},STRING,,,,,", hubSerialGlobal, this.StepID, this.Name, this.Status == TestStatus.Passed ? "PASS" : "FAIL", this.LastValue);
        }
    }
}
