/*
 * Sets the hub's decorative light-pipe LEDs to a fixed test state by sending one RGB test command
 * over the hub's gRPC interface. The constructor points run_func at setLedsToTestState, and
 * RunStep runs it and sets Passed or Failed from its result. Nothing is read back from the hub, so
 * a pass means only that the request was sent.
 */
using System;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    public class SetLedsToTestStateStep : StepBase
    {
        private XElement _element;
        private IG3lsHubGrpcClients _g3lsGrpcClients;
        private Services.AwsService _awsService;

        public SetLedsToTestStateStep(XElement element, IG3lsHubGrpcClients g3lsGrpcClients,
            G3lsReportService g3lsReportService, Services.AwsService awsService, Prism.Events.IEventAggregator eventAggregator)
            : base(element, g3lsReportService, eventAggregator)
        {
            _element = element;
            _g3lsGrpcClients = g3lsGrpcClients;
            _awsService = awsService;
            this.Name = "Set RGB LED's to Static White";
            this.NameBase = (GlobalParseString)Name;
            this.Visible = true;
            this.ShortDescription = (GlobalParseString)"Sets the decorateive Light Pipe LEDs to the test state (static white, 100%)";

            run_func = setLedsToTestState;
        }

        protected override void ResetThis()
        {
            _value = "";
            base.ResetThis();
        }

        public override string FailReason
        {
            get
            {
                // Cancellation takes precedence over the failed state in the message.
                if (!_cancellationToken.IsCancellationRequested)
                {
                    if (!Passing)
                        return "Internal EOL step failed. Problem with EOL software.";
                    return null;
                }
                else
                    return "Cancelled: Stop button pressed or Hub unplugged";
            }
        }
        public string Value { get => _value; }
        private string _value = "";

        private Func<Task<bool>> run_func;

        private Task<bool> setLedsToTestState()
        {
            // Without a connection no request is sent. The reason goes into Notes, which Run
            // copies into the report result.
            if (!_g3lsGrpcClients.Connected)
            {
                Notes = "Not attempting to set LED: Not connected to gRPC server";
                return Task.FromResult(false);
            }
            else
            {
                Torbenia.G3Ls.SendRgbTestCommandRequest req = new Torbenia.G3Ls.SendRgbTestCommandRequest();
                // The command string is passed to the hub as is.
                req.Command = "w100";
                // The reply is not inspected. An exception from this call is not caught here and
                // propagates out of RunStep.
                _g3lsGrpcClients.HubInterface.SendRgbTestCommand(req);
                return Task.FromResult(true);
            }
        }
        protected override Task<bool> RunStep()
        {
            Status = TestStatus.Running;
            // The method returns a completed task, so Result below does not block.
            Task<bool> result = run_func();
            Status = result.Result ? TestStatus.Passed : TestStatus.Failed;
            return result;
        }
    }
}
