using Prism.Events;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Xml.Linq;
using static Torbenia.LineScan.LineView.Core.TestSteps.GRPCConfigStep;
using Torbenia.LineScan.LineView.Core.Events;
using Torbenia.LineScan.LineView.Core.Services;

namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    /// <summary>
    ///   Buids a test step that gets a QR code or some other string from the operator.
    /// </summary>
    public class GetTextInput : StepBase
    {
        private string _key;
        private string _value;
        private TaskCompletionSource<bool> exitCloseEvent;
        private Regex _validationRegex;
        private AwsService _awsService;

        /// <summary>
        /// Regular Ctor.
        /// </summary>
        /// <param name="element">XML Element</param>
        /// <param name="key">Global Key Instantiated By Code</param>
        /// <param name="name">NameSpace For This Step</param>
        /// <param name="nameBase">&quot;Local&quot;Namespace To Work In</param>
        /// <param name="G3lsReportService">G3LsReport Service</param>
        public GetTextInput(XElement element, string key, string name, GlobalParseString nameBase, G3lsReportService g3lsReportService, AwsService awsService, IEventAggregator eventAggregator, Regex validationRegex = null)
            : base(element, g3lsReportService, eventAggregator)
        {
            _key = key;
            // Keys containing "HubSerialNumber" are worded as a scan, and all other keys as typed
            // entry.
            ShortDescription = (key.Contains("HubSerialNumber") ? "Scan " : "Enter ") + key;
            // A failed input does not by itself stop the following steps. Cancelling does, through
            // the published CancelTestsEvent.
            ContinueOnFail = true;
            _validationRegex = validationRegex;
            _awsService = awsService;
        }

        /// <summary>
        /// The Reason for failure as a string. returns success as null.
        /// </summary>
        public override string FailReason
        {
            get
            {
                if (_cancellationToken.IsCancellationRequested)
                {
                    return "Cancelled: Stop button pressed or LM unplugged";
                }

                return Passing ? null : "Problem with input for key \"" + _key + "\". Got \"" + this.Value + "\"";
            }
        }

        protected override void ResetThis()
        {
            // With KeepAfterReset, the value and description survive a reset, so the next run
            // passes without prompting again.
            if (!KeepAfterReset)
            {
                ShortDescription = (_key.Contains("HubSerialNumber") ? "Scan " : "Enter ") + _key;
                _value = null;
            }
            base.ResetThis();
        }

        public bool KeepAfterReset { get; set; } = false;

        /// <summary>
        /// This step spawns a task that watis for a keyboard/barcode scanner input
        /// this task is aborted if a test is cancelled.
        /// </summary>
        /// <returns> Test Success/Fail on completion</returns>
        protected override async Task<bool> RunStep()
        {
            Status = TestStatus.Running;

            // A value that is already held passes immediately, without prompting or validating
            // again.
            if (_value == null)
            {
                bool validated = false;
                // The operator is prompted again until the value is non-null and matches the
                // validation regex. With no regex, any entered text is accepted.
                while (!validated)
                {
                    // A fresh completion source is made for each prompt because SetResult can only
                    // be called once per instance.
                    exitCloseEvent = new TaskCompletionSource<bool>();
                    // Stop ends the wait; the prompt is then dropped unanswered.
                    var stopped = _cancellationToken.Register(() => exitCloseEvent.TrySetResult(false));

                    OnTaskPrompt(new TaskPromptEventArgs(SetString, ShortDescription, "Enter", () =>
                    {
                        Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, "GetTextInput - requested to cancel test step");
                        Status = TestStatus.Failed;
                        // The cancel callback marks the step Failed. The check below then cancels
                        // the whole test run.
                        exitCloseEvent.TrySetResult(false);
                    }, true, true, System.Windows.Input.Key.Return));

                    await exitCloseEvent.Task;
                    stopped.Dispose();
                    if (_cancellationToken.IsCancellationRequested)
                    {
                        Status = TestStatus.Failed;
                        return false;
                    }
                    if (_value !=  null)
                    {
                        if (_validationRegex == null || _validationRegex.IsMatch(_value))
                        {
                            validated = true;
                        }
                    }
                    if (Status == TestStatus.Failed)
                    {
                        _eventAggregator.GetEvent<CancelTestsEvent>().Publish();
                        return false;
                    }
                }
                
            }
            Status = TestStatus.Passed;
            return true;
        }

        private void SetString(string value)
        {
            // The global value is written before validation, so a rejected entry stays in
            // GlobalValues until a valid one replaces it.
            Settings.GlobalValues[_key] = value;
            _value = value;

            exitCloseEvent.TrySetResult(true);
        }

        /// <summary>
        ///  What was passed in the input.
        /// </summary>
        public string Key { get { return _key; } }

        public string Value { get { return _value; } }
    }
}
