/*
 * Produces rows for FullReport.csv. The header has eleven fields: eight named columns and three
 * empty ones. A PassCheck formats its own row through ToCSV. Any other step gets a row with its
 * serial number, ID, name, PASS or FAIL, an empty Value, the type STEP and empty fields up to
 * eleven.
 */
using System.IO;
using Prism.Events;
using Torbenia.LineScan.LineView.Core.TestSteps;

namespace Torbenia.LineScan.LineView.Core.Services
{
    /// <summary>
    /// One CSV row per reported check (its ToCSV) or step, in FullReport.csv in ResultsFolder.
    /// </summary>
    public class FullReportGenerator : BaseReportGenerator
    {
        public FullReportGenerator(IEventAggregator eventAggregator) : base("SerialNumber,StepID,Name,Result,Value,Type,Min,Max,,,")
        {
        }

        public override void GatherReport(IStep step)
        {
            if (step is PassCheck check)
            {
                AddLine(check.ToCSV());
            }
            else
            {
                // The row is written even if HubSerialNumber is not set.
                Settings.TryGetGlobalValue("HubSerialNumber", out GlobalParseString serialNumber);
                AddLine($"{serialNumber},{step.StepID},{step.Name},{(step.Passing ? "PASS" : "FAIL")},,STEP,,,,,");
            }
        }

        protected override string GetReportPath()
        {
            // Returns null when ResultsFolder is not set.
            return Settings.TryGetGlobalValue("ResultsFolder", out GlobalParseString folder) ? Path.Combine(folder, "FullReport.csv") : null;
        }
    }
}
