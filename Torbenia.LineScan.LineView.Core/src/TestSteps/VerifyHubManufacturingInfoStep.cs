/*
 * Confirms that the serial number stored on the hub matches the one held in global settings.
 * VerifyManufacturingInfo reads the manufacturing info over gRPC, logs the software versions and
 * the raw message, then compares the serial numbers. RunStep sets Running, calls it through
 * run_func and turns the result into a required passing or failing status. Nothing is written to
 * the hub. FailReason reports cancellation ahead of a plain failure.
 */
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core.Services;
using Prism.Events;
using System;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    public class VerifyHubManufacturingInfoStep : StepBase
    {
        XElement _element;
        IG3lsHubGrpcClients _g3lsGrpcClients;
        AwsService _awsService;
        string _value = "";
        Func<Task<bool>> run_func;

        public VerifyHubManufacturingInfoStep(XElement element, IG3lsHubGrpcClients g3lsGrpcClients, G3lsReportService g3lsReportService, AwsService awsService, IEventAggregator eventAggregator)
            : base(element, g3lsReportService, eventAggregator)
        {
            _element = element;
            _g3lsGrpcClients = g3lsGrpcClients;
            _awsService = awsService;

            Name = "Verify Hub Manufacturing Info";
            NameBase = Name;
            Visible = true;
            ShortDescription = "Verify the hub's manufacturing info matches what was expected";

            run_func = VerifyManufacturingInfo;
        }

        private Task<bool> VerifyManufacturingInfo()
        {
            // Without a connection the step fails at once and makes no gRPC call.
            if (!_g3lsGrpcClients.Connected)
            {
                Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, "Does not have gRPC connection, not running VerifyManufacturingInfo");
                return Task.FromResult(false);
            }


            try
            {
                var info = _g3lsGrpcClients.HubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;
                Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, "Hub Manufacturing Info");
                // These reads throw if HubSoftwareVersions is absent from the reply. The exception
                // is caught below, and the step fails before the serial number is compared.
                Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, "BSP Version: " + info.HubSoftwareVersions.HubBspVersion);
                Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, "FPGA Timestamp: " + info.HubSoftwareVersions.HubFpgaVersion);
                Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, "Hub App Version: " + info.HubSoftwareVersions.HubSoftwareVersion);
                // Logs every field of the reply, not only the versions above.
                Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, "Raw Protobuf Message: " + info.ToString());

                // The comparison is ordinal and case-sensitive, so an expected "ABC123" against a
                // read "abc123" fails. A non-string settings value makes the cast throw, which is
                // also caught and fails the step.
                if (info.SystemSerialNumber != (string)Settings.GlobalValues["HubSerialNumber"])
                {
                    Log.Record(Log.LineViewLogLevel.ERROR, Log.LineViewLogCategory.GENERAL, $"Error verifying system serial number: expected {Settings.GlobalValues["HubSerialNumber"]}, read {info.SystemSerialNumber}");
                    return Task.FromResult(false);
                }

                Log.Record(Log.LineViewLogLevel.INFO, Log.LineViewLogCategory.GENERAL, $"Successfully verified hub serial number: " + info.SystemSerialNumber);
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
                // This is checked before Passing, so a cancelled run reports the cancellation
                // rather than the generic failure text.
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
            // run_func returns a completed task, so Result gives the outcome without blocking.
            // Running is visible only while the synchronous gRPC calls take place.
            Status = retTask.Result ? TestStatus.PassingRequired : TestStatus.FailingRequired;
            return retTask;
        }
    }
}
