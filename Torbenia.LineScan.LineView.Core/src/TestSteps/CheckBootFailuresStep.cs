/*
 * Scans a boot log on the PC for lines that are not on a list of tolerated messages, and fails the
 * step if any remain. The log path comes from the BootFailuresLocalLogPath global, which
 * TransferBootLogsStep sets to the downloaded priority-filtered journal, so that step must run
 * first. RunStep marks the step Running, calls the check through run_func and sets Passed or
 * Failed from its result. FailReason then points the operator at the file that was read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Torbenia.LineScan.LineView.Core.Services;

namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    public class CheckBootFailuresStep : StepBase
    {
        private XElement _element;
        private IG3lsHubGrpcClients _g3lsGrpcClients;
        private AwsService _awsService;
        /// <summary>
        /// Substrings of tolerated log lines. A line is ignored if it contains any entry, using the
        /// case-sensitive ordinal match of String.Contains.
        /// </summary>
        private static List<string> KnownErrors = new List<string> { "spi_master spi0: /axi/spi@e000d000/flash", "Failed to find module 'autofs4'" };

        public CheckBootFailuresStep(XElement element, IG3lsHubGrpcClients g3lsGrpcClients,
            G3lsReportService g3lsReportService, AwsService awsService, Prism.Events.IEventAggregator eventAggregator)
            : base(element, g3lsReportService, eventAggregator)
        {
            _element = element;
            _g3lsGrpcClients = g3lsGrpcClients;
            _awsService = awsService;
            this.Name = "Check Hub Boot Failures";
            this.NameBase = (GlobalParseString)Name;
            this.Visible = true;
            this.ShortDescription = (GlobalParseString)"Checks the boot logs of the hub for unexpected failures";

            run_func = CheckBootFailures;
        }

        protected override void ResetThis()
        {
            _value = "";
            base.ResetThis();
        }

        /// <summary>
        /// Recorded at the start of each check so that FailReason can name the file after the check
        /// has returned.
        /// </summary>
        private string bootFailuresFilePath { get; set; }
        public override string FailReason
        {
            get
            {
                // Cancellation takes precedence over the pass/fail state, so a stopped run reports
                // the stop rather than a boot problem.
                if (!_cancellationToken.IsCancellationRequested)
                {
                    if (!Passing)
                        return "Checking for boot issues failed. See " + bootFailuresFilePath + " for details";
                    return null;
                }
                else
                    return "Cancelled: Stop button pressed or Hub unplugged";
            }
        }
        public string Value { get => _value; }
        private string _value = "";

        private Func<Task<bool>> run_func;

        private Task<bool> CheckBootFailures()
        {
            string bootFailuresLocalLogPath = (string)Settings.GlobalValues["BootFailuresLocalLogPath"];
            bootFailuresFilePath = bootFailuresLocalLogPath;
            List<string> bootFailures = new List<string>();
            try
            {
                IEnumerable<string> lines = File.ReadLines(bootFailuresLocalLogPath);
                foreach (string line in lines)
                {
                    // journalctl starts its output with this header line, which is not a log
                    // entry.
                    if (line.StartsWith("-- Logs begin at "))
                        continue;
                    bool known = false;
                    foreach(string known_error in KnownErrors)
                    {
                        if (line.Contains(known_error))
                        {
                            known = true;
                        }
                    }
                    // Every line that is neither the header nor a known error counts as a failure,
                    // so a file holding only the header and tolerated lines passes.
                    if (!known)
                    {
                        bootFailures.Add(line);
                        Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, "Boot failure message found: " + line);
                    }
                }
                // Each unknown line has already been logged one by one above; this adds one
                // summary, e.g. "3 boot failure messages found" after three such lines.
                if (bootFailures.Count > 0)
                {
                    Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, string.Format("{0} boot failure messages found", bootFailures.Count));
                    return Task.FromResult(false);
                }
            }
            catch (Exception e)
            {
                // A missing or unreadable log file fails the step rather than letting it pass.
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, "Error attempting to check for failure boot logs: " + e.Message);
                return Task.FromResult(false);
            }
            return Task.FromResult(true);
        }

        protected override Task<bool> RunStep()
        {
            Status = TestStatus.Running;
            Task<bool> result = run_func();
            // run_func returns an already completed task, so reading Result here does not block.
            Status = result.Result ? TestStatus.Passed : TestStatus.Failed;
            return result;
        }
    }
}
