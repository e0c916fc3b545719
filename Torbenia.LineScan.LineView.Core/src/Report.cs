/*
 * Sends each reporting action to two report generators, a full report and one built on the G3ls
 * report service. StartReporting opens every generator's report file, Add hands each step to all
 * of them, and StopReporting closes the files.
 */
namespace Torbenia.LineScan.LineView.Core
{
    using System.Collections.Generic;
    using Torbenia.LineScan.LineView.Core.Services;
    using Torbenia.LineScan.LineView.Core.TestSteps;
    using Prism.Events;

    public class Report
    {
        public Report(G3lsReportService g3lsReportService, IEventAggregator eventAggregator)
        {
            // Every loop below walks this list in order, so the full report generator always runs
            // first.
            this.Reports = new List<IReportGenerator>
            {
                new FullReportGenerator(eventAggregator),
                new RenteroReportGenerator(g3lsReportService, eventAggregator),
            };
        }

        public IEnumerable<IReportGenerator> Reports
        {
            get;
            private set;
        }

        public void Add(IStep itemToReport)
        {
            foreach (IReportGenerator reportGenerator in this.Reports)
            {
                reportGenerator.GatherReport(itemToReport);
            }
        }

        public void StartReporting()
        {
            // Log.Record drops this line without error if Log.Initialize has not set a service.
            Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.LIFETIME, "EOL Version: " + Constants.APP_VERSION_STRING);

            foreach (IReportGenerator report in this.Reports)
            {
                report.StartReportFile();
            }
        }

        public void StopReporting()
        {
            foreach (IReportGenerator report in this.Reports)
            {
                report.StopReportFile();
            }
        }
    }
}
