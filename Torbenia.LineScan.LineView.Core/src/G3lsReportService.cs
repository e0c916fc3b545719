/*
 * Holds the current end-of-line report and its step reporter. Both stay null until Reset is
 * called, and each Reset replaces them with fresh objects and seeds the report with the given hub
 * serial.
 */
using Torbenia.G3Ls.Eol;
using Prism.Events;

namespace Torbenia.LineScan.LineView.Core
{
    public class G3lsReportService
    {
        private IEventAggregator _eventAggregator;

        public HubReport EolReport { get; private set; }
        public Report StepDataReporter { get; private set; }

        public G3lsReportService(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public void Reset(string initialId)
        {
            EolReport = new HubReport();
            StepDataReporter = new Report(this, _eventAggregator);
            EolReport.G3LsHubSerial = initialId;
        }

        public void SetNewEolUser(string id, string fullName, string email)
        {
        }
    }
}
