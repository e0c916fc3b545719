using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    /// <summary>
    /// Each instance is a single check with no sub-steps, one try and no follow-up steps.
    /// </summary>
    public abstract class PassCheck : IStep, INotifyPropertyChanged
    {
        public Tuple<bool, GlobalParseString> ConfirmOnEnd { get; set; } = new Tuple<bool, GlobalParseString>(false, "");
        public Tuple<bool, GlobalParseString> ConfirmOnStart { get; set; } = new Tuple<bool, GlobalParseString>(false, "");

        private G3lsReportService _g3lsReportService;
        private string _name;
        protected bool _pass_on_inactive;
        private string _global_alias;

        public PassCheck(string name, GlobalParseString nameBase, GlobalParseString nameSpace, bool passOnInactive, G3lsReportService g3lsReportService)
        {
            _name = name;
            _pass_on_inactive = passOnInactive;
            NameBase = nameBase;
            NameSpace = nameSpace;
            _g3lsReportService = g3lsReportService;
        }

        public bool IsRoot { get; set; }

        /// <summary>
        /// Reset leaves the report entries and the global value untouched; only this step's own
        /// state is cleared.
        /// </summary>
        public void Reset()
        {
            Status = TestStatus.Inactive;
            LastToken = "";
            ResetThis();
        }

        protected virtual void ResetThis() { }

        /// <summary>
        /// An inactive step counts as passing only when passOnInactive was given to the
        /// constructor.
        /// </summary>
        public bool Passing { get { return (Status == TestStatus.Inactive && _pass_on_inactive) || Status == TestStatus.Passed; } }

        public string Notes { get; protected set; }

        public string Name { get { return _name; } set { if (value != _name){ _name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Name")); } } }

        public bool SaveGlobalValue { get; set; }

        public bool Visible { get { return true; } }
        public bool ContinueOnFail { get { return true; } }
        public bool RunIfParentFailed { get; set; }
        public GlobalParseString NameBase { get; private set; }
        public GlobalParseString NameSpace { get; private set; }
        public virtual GlobalParseString ShortDescription { get { return ""; } }
        public virtual GlobalParseString LongDescription { get { return ""; } }
        public string GlobalAlias
        {
            // With no alias set, the global value is stored under the step's Name, so renaming the
            // step moves the key.
            get { return _global_alias != null ? _global_alias : _name; }
            set { _global_alias = value; }
        }
        public int NumTries { get { return 1; } }
        private string _last_token;
        /// <summary>
        /// LongDescription is raised too because subclasses may build it from LastToken.
        /// </summary>
        public string LastToken { get { return _last_token; } set { if (_last_token != value) { _last_token = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LastToken")); PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LongDescription")); } } }

        public IEnumerable<IStep> SubSteps { get { return new System.Collections.Generic.List<IStep>(); } }

        public event TaskPromptEvent TaskPrompt { add { } remove { } }
        public event PropertyChangedEventHandler PropertyChanged;

        private TestStatus _status = TestStatus.Inactive;
        public TestStatus Status
        {
            get { return _status; }
            set { if (_status != value) { _status = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Status")); } }
        }

        public string StepID { get; set; }
        public IStep RunBeforeRetry { get { return null; } }
        public IStep RunAfterFail { get { return null; } }
        public IStep RunAfterPass { get { return null; } }

        /// <summary>
        /// Order matters: the token is stored and, when SaveGlobalValue is set, published under
        /// GlobalAlias before the subclass check runs, so the value is saved even when the check
        /// fails.
        /// </summary>
        public bool CheckToken(string nameSpace, string token)
        {
            LastToken = token;

            if (SaveGlobalValue)
            {
                Settings.GlobalValues[GlobalAlias] = (GlobalParseString)token;
            }

            var result = _internal_CheckToken(token);

            if (!result)
            {
                Log.Record(Log.LineViewLogLevel.WARNING, Log.LineViewLogCategory.GENERAL, $"Check for {NameSpace} Failed: {FailReason}");
            }

            // The report entry is keyed by NameSpace, so a later call for the same step replaces
            // the earlier result rather than adding a second one.
            var eolTR = TestResult();
            // Probably a bit redundant to check if passing every time, but this way we are guaranteed to have consistent pass/fail reporting
            eolTR.TestFailure = !Passing;
            if (!Passing)
            {
                eolTR.TestFailureReason = FailReason;
            }
            // A null Notes leaves whatever TestResult() put in the entry's Notes.
            if (this.Notes != null)
            {
                eolTR.Notes = Notes;
            }
            _g3lsReportService.EolReport.TestResults[NameSpace] = eolTR;
            _g3lsReportService.StepDataReporter.Add(this);

            return result;
        }

        // Inheriting classes must check the token passed in for a pass/fail state and update the result
        abstract public bool _internal_CheckToken(string token);

        // inheriting classes must set the data of the EOLTestResult in its implementation
        // the base Pass/FailCheck class will set the pass/fail and failure reason based on Passing flag
        protected abstract Torbenia.G3Ls.Eol.EolTestResult TestResult();

        // Inheriting classes need to be able to describe why the failure occurred - this must be set in any implementation of CheckToken
        abstract public string FailReason { get; }

        public Task<bool> Run()
        {
            // The task is created but not started; awaiting it without calling Start never
            // completes. It only reads Status and does no checking.
            return new Task<bool>(() => { return Status == TestStatus.Passed; });
        }

        /// <summary>
        /// One row of the full report: serial, id, name, result and value, then the type, limit and
        /// spare columns that MinMax and String checks fill in.
        /// </summary>
        public virtual string ToCSV()
        {
            Settings.TryGetGlobalValue("HubSerialNumber", out GlobalParseString serialNumber);
            return $"{serialNumber},{StepID},{Name},{(Status == TestStatus.Passed ? "PASS" : "FAIL")},{LastToken},,,,,,";
        }

        public void SoftStop() { }
        public void Stop() { }

        public override string ToString() { return Name; }
    };
}
