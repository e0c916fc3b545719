using System.IO;
using Prism.Events;
using Torbenia.G3Ls.Eol;
using Torbenia.LineScan.LineView.Core.TestSteps;

namespace Torbenia.LineScan.LineView.Core.Services
{
    /// <summary>
    /// The EOL result that each reported step or check wrote under its NameSpace, one CSV row each,
    /// in EolResults.csv in ResultsFolder.
    /// </summary>
    public class RenteroReportGenerator : BaseReportGenerator
    {
        private G3lsReportService _g3lsReportService;

        public RenteroReportGenerator(G3lsReportService g3lsReportService, IEventAggregator eventAggregator) : base("Test,Result,Value,Min,Max,Failure Reason")
        {
            _g3lsReportService = g3lsReportService;
        }

        public override void GatherReport(IStep step)
        {
            EolTestResult result = _g3lsReportService.EolReport.TestResults[step.NameSpace];
            AddLine($"{step.NameSpace},{(result.TestFailure ? "FAIL" : "PASS")},{result.Result},{result.Min},{result.Max},{result.TestFailureReason}");
        }

        protected override string GetReportPath()
        {
            return Settings.TryGetGlobalValue("ResultsFolder", out GlobalParseString folder) ? Path.Combine(folder, "EolResults.csv") : null;
        }
    }
}
