/*
 * A test step with a fixed outcome set at construction: pass chooses both the result RunStep
 * returns and the required passing or failing status, so the step never runs a real check.
 */
using Torbenia.G3Ls.Eol;
using Google.Protobuf.WellKnownTypes;
using Prism.Events;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    public class Always : StepBase
    {
        bool _pass;

        public Always(XElement element, bool pass, G3lsReportService g3lsReportService, IEventAggregator eventAggregator) : base(element, g3lsReportService, eventAggregator)
        {
            _pass = pass;
            // Status is set here as well as in RunStep so the fixed outcome shows before the step
            // has run.
            Status = pass ? TestStatus.PassingRequired : TestStatus.FailingRequired;
        }

        public override string FailReason => "Internal Error";
        protected override Task<bool> RunStep()
        {
            Status = _pass ? TestStatus.PassingRequired : TestStatus.FailingRequired;
            return Task.FromResult(_pass);
        }
    }
}
