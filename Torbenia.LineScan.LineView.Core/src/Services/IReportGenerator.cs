/*
 * Report generator contract: collect step results, then open and close the report file.
 */
using Torbenia.LineScan.LineView.Core.TestSteps;

namespace Torbenia.LineScan.LineView.Core.Services
{
    public interface IReportGenerator
    {
        void GatherReport(IStep step);
        void StartReportFile();
        void StopReportFile();
    }
}
