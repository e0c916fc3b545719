/*
 * Writes the hub serial number held in global settings into the hub's manufacturing info over
 * gRPC. RunStep marks the step Running, calls SetManufacturingInfo through run_func and turns the
 * boolean result into a required passing or failing status. The work runs synchronously and comes
 * back as a completed task, so reading Result never waits. FailReason reports cancellation ahead
 * of a plain failure.
 */
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core.Services;
using Prism.Events;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    public class SetHubManufacturingInfoStep : StepBase
    {
        XElement _element;
        IG3lsHubGrpcClients _g3lsGrpcClients;
        AwsService _awsService;
        string _value = "";
        Func<Task<bool>> run_func;

        public SetHubManufacturingInfoStep(XElement element, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, AwsService awsService, IEventAggregator eventAggregator)
            : base(element, g3lsReportService, eventAggregator)
        {
            _element = element;
            _g3lsGrpcClients = g3lsGrpcClients;
            _awsService = awsService;

            Name = "Set Hub Manufacturing Info";
            NameBase = Name;
            Visible = true;
            ShortDescription = "Sets the hub's manufacturing info from the results of the test";

            run_func = SetManufacturingInfo;
        }

        private Task<bool> SetManufacturingInfo()
        {
            // Without a connection the step fails at once and makes no call to the hub.
            if (!_g3lsGrpcClients.Connected)
            {
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, "Does not have gRPC connection, not running SetManufacturingInfo");
                return Task.FromResult(false);
            }

            try
            {
                // The full current record is read first and only the serial number is changed, so
                // the write sends back every other field as the hub reported it.
                ManufacturingInfo info = _g3lsGrpcClients.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;
                // The cast throws if the stored value is not a string. That exception, and any
                // gRPC error, is caught below and turns into a failed step.
                info.SystemSerialNumber = (string)Settings.GlobalValues["HubSerialNumber"];


                _g3lsGrpcClients.HubInterface.SetManufacturingInfo(new SetManufacturingInfoRequest()
                {
                    ManufacturingInfo = info
                });
            }
            catch (Exception e)
            {
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, "Error setting manufacturing info: " + e.Message);
                return Task.FromResult(false);
            }

            return Task.FromResult(true);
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
                // This check comes first, so a cancelled run reports the cancellation instead of
                // the generic failure text.
                if (_cancellationToken.IsCancellationRequested)
                {
                    return "Cancelled: Stop button pressed or Hub unplugged";
                }

                if (!Passing)
                {
                    return "Internal EOL step failed. Problem with EOL software.";
                }

                return null;
            }
        }

        public string Value { get => _value; }

        protected override Task<bool> RunStep()
        {
            Status = TestStatus.Running;
            var retTask = run_func();
            Status = retTask.Result ? TestStatus.PassingRequired : TestStatus.FailingRequired;
            return retTask;
        }
    }
}
