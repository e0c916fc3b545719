using System.Collections.Generic;
using System.IO;
using Prism.Events;
using Torbenia.LineScan.LineView.Core.TestSteps;

namespace Torbenia.LineScan.LineView.Core.Services
{
    /// <summary>
    /// The Siemens parser file (VexosReport.csv in the VexosReportPath folder) that VEXOS reads: one
    /// SiemensDataLogger line per result, written when the report stops and the serial number and
    /// inspector are known. Both stops write the same lines; each result's test name (e.g.
    /// Lens_Alignment) says which test it was.
    /// </summary>
    public class VexosReportGenerator : BaseReportGenerator
    {
        private List<SiemensDataLogger> _results = new List<SiemensDataLogger>();

        public VexosReportGenerator(G3lsReportService g3lsReportService, IEventAggregator eventAggregator) : base(null)
        {
        }

        public override void GatherReport(IStep step)
        {
            ManuallyAddResult((string)step.NameSpace, !step.Passing, "G3LS.HubFunctional", step.FailReason);
        }

        public void ManuallyAddResult(string testName, bool isFaultTest, string testStation, string faultingItem)
        {
            _results.Add(new SiemensDataLogger
            {
                DefectType = isFaultTest ? "FAIL" : "PASS",
                DefectLabel = testName,
                InspectNoteTitle = testStation,
                InspectNote = faultingItem,
                UseDate = true
            });
        }

        public void StopReportLensAlignmentReport(string serialNumber, string operatorNameId)
        {
            StopReport(serialNumber, operatorNameId);
        }

        public void StopReportFullCameraAssemblyReport(string serialNumber, string operatorNameId)
        {
            StopReport(serialNumber, operatorNameId);
        }

        private void StopReport(string serialNumber, string operatorNameId)
        {
            foreach (SiemensDataLogger result in _results)
            {
                result.SerialNumber = serialNumber;
                result.Inspector = operatorNameId;
                AddLine(result.GetString());
            }
            _results.Clear();
            StopReportFile();
        }

        protected override string GetReportPath()
        {
            return Settings.TryGetGlobalValue("VexosReportPath", out GlobalParseString folder) ? Path.Combine(folder, "VexosReport.csv") : null;
        }
    }
}
