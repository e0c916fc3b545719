/*
 * Runs the last step of restoring a calibration: it writes the confirmed backup to its destination
 * and shows the outcome. HandleSubmittedBackupCalibration stores the backup that the confirm step
 * publishes as SubmitBackupCalibrationEvent. StepEntered reads that backup to choose a direction.
 * A PC-sourced backup is written to the hub and then backed up to the PC again, while a
 * Hub-sourced one is only backed up to the PC. The save runs on a thread-pool task and reports
 * through ResultsColor, ResultsText and ResultsDescription, moving from yellow Saving to lime
 * Success or red Failure.
 */
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using static Torbenia.LineScan.LineView.Core.Log;
using Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views.RestoreCalibration;
using Prism.Commands;
using Prism.Events;
using System;
using System.Threading.Tasks;
using System.Windows.Media;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    public class ResultsRestoreCalibrationStepViewModel : Prism.Mvvm.BindableBase, IBaseStepViewModel
    {
        IG3lsHubGrpcClients _grpcService = null;
        private IEventAggregator _eventAggregator;
        Action _restoreCalibrationExit = null;

        bool pageVisible = false;
        /// <summary>
        /// Starts red with empty texts until the first save sets them.
        /// </summary>
        private Color _resultsColor = Colors.Red;
        private string _resultsText = "";
        private string _resultsDescription = "";

        DelegateCommand _commandExitRestoreCalibration = null;
        public DelegateCommand CommandExitRestoreCliabrationStepper
        {
            get
            {
                return _commandExitRestoreCalibration ?? (_commandExitRestoreCalibration =
                    new DelegateCommand(ContinueExitCalibrationStepper));
            }
        }
        /// <summary>
        /// Set by each SubmitBackupCalibrationEvent and never cleared, so entering the step again
        /// repeats the save for the same backup.
        /// </summary>
        BackupCalibrationInfo _confirmedBackupCalibration = null;
        public BackupCalibrationInfo ConfirmedBackupCalibration
        {
            get { return _confirmedBackupCalibration; }
            set { SetProperty(ref _confirmedBackupCalibration, value); }
        }
        public Color ResultsColor
        {
            get { return _resultsColor; }
            set { SetProperty(ref _resultsColor, value); }
        }
        public string ResultsText
        {
            get { return _resultsText; }
            set { SetProperty(ref _resultsText, value); }
        }
        public string ResultsDescription
        {
            get { return _resultsDescription; }
            set { SetProperty(ref _resultsDescription, value); }
        }
        public ResultsRestoreCalibrationStepViewModel(IEventAggregator ea, IG3lsHubGrpcClients grpcService)
        {
            _grpcService = grpcService;
            _eventAggregator = ea;

            // Uses Prism's default publisher-thread delivery, so the backup is stored before the
            // confirm step invokes its forward callback.
            _eventAggregator.GetEvent<SubmitBackupCalibrationEvent>().Subscribe(HandleSubmittedBackupCalibration);

            Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Calibration, "Results Page for Calibration History Step View Module constructed");
        }

        void ContinueExitCalibrationStepper()
        {
            if (_restoreCalibrationExit != null) _restoreCalibrationExit();
        }

        /// <summary>
        /// When no backup has been confirmed, this only sets pageVisible. A source other than PC or
        /// Hub starts no save; only the mismatch update below runs.
        /// </summary>
        public void StepEntered()
        {
            pageVisible = true;
            if (ConfirmedBackupCalibration != null)
            {
                switch (ConfirmedBackupCalibration.BackupSource)
                {
                    case BackupCalibrationInfo.BackupSources.PC:
                        // Task.Run returns at once, so StepEntered finishes while the save is
                        // still running, and the result properties change later from a pool
                        // thread. The lambda reads ConfirmedBackupCalibration when it runs, not
                        // when it is queued.
                        Task.Run(() =>
                        {
                            SaveBackupCalibrationInfoToHub(ConfirmedBackupCalibration);
                        });
                        break;
                    case BackupCalibrationInfo.BackupSources.Hub:
                        Task.Run(() =>
                        {
                            SaveBackupCalibrationInfoToPc(ConfirmedBackupCalibration);
                        });
                        break;
                }
                // This runs right after the task is queued, not after the save finishes. Both
                // save paths call it again once their writes have finished.
                _grpcService.UpdateCalibrationMismatch();
            }
        }
        /// <summary>
        /// Hub writes come first, and each is checked by reading the value back; any mismatch
        /// throws and lands in the catch. Only after all three checks pass are the same values
        /// backed up to the PC and the ini file. Then the cached calibration, the mismatch state
        /// and UpdateManufacturingInfoEvent subscribers are refreshed. A failure part way through
        /// leaves the earlier writes in place and is reported only through the result texts.
        /// </summary>
        void SaveBackupCalibrationInfoToHub(BackupCalibrationInfo backupCalibrationInfo)
        {
            try
            {
                ResultsColor = Colors.Yellow;
                ResultsText = "Saving";
                ResultsDescription = "";
                SaveSystemCalibrationToHub(backupCalibrationInfo.SystemCalibrationData);
                SavePreCalibrationToHub(backupCalibrationInfo.PreCalibrationData);
                SaveManufacturingInfoToHub(backupCalibrationInfo.ManufacturingInfo);
                // Keeps the PC copy in line with what the hub now holds.
                _grpcService.HubInterface.BackupSystemCalibrationToPc(backupCalibrationInfo.SystemCalibrationData);
                _grpcService.HubInterface.BackupPreCalibrationToPc(backupCalibrationInfo.PreCalibrationData);
                _grpcService.HubInterface.BackupManufacturingInfoToPc(backupCalibrationInfo.ManufacturingInfo);
                G3LSCalibration.SaveCalToIniFile(backupCalibrationInfo.SystemCalibrationData, _eventAggregator);
                _grpcService.UpdateCalibrationData();
                _grpcService.UpdateCalibrationMismatch();
                _eventAggregator.GetEvent<Core.Events.UpdateManufacturingInfoEvent>().Publish();
                ResultsColor = Colors.Lime;
                ResultsText = "Success";
                ResultsDescription = "Successfully restored calibration from the PC to the Hub";
            }
            catch (Exception e)
            {
                ResultsColor = Colors.Red;
                ResultsText = "Failure";
                ResultsDescription = "failed backing up calibration from the PC to the Hub. See logs for details";

                Log.Record(LineViewLogLevel.Error, LineViewLogCategory.Calibration, "Failed to save backup calibration info to hub: " + e.Message);
            }
        }
        void SaveSystemCalibrationToHub(Torbenia.G3Ls.CalibrationData backupSystemCalibration)
        {
            var request = new Torbenia.G3Ls.SetSystemCalibrationRequest { CalibrationData = backupSystemCalibration };
            // The helper takes the request by ref, so the comparison below uses
            // request.CalibrationData as it stands after that call, not the original argument.
            G3LSCalibration.UpdateCalibrationDataFromDeprecatedFields(ref request);

            _grpcService.HubInterface.SetSystemCalibration(request);

            var requestResponse = _grpcService.HubInterface.GetSystemCalibration(new Torbenia.G3Ls.GetSystemCalibrationRequest { }).CalibrationData;
            // Any difference between the value read back and the value sent throws, and
            // SaveBackupCalibrationInfoToHub shows that as Failure.
            if (!requestResponse.Equals(request.CalibrationData))
            {
                throw new Exception($"Failed to save Calibration data: Attempted to save {request}, but retrieved Pre Cal hub data: {requestResponse}");
            }
        }
        void SavePreCalibrationToHub(Torbenia.G3Ls.PreCalibrationData backupPreCalibration)
        {
            var request = new Torbenia.G3Ls.SavePreCalibrationDataRequest { PreCalibrationData = backupPreCalibration };
            // The helper takes its argument by ref and may change the reference, so the result is
            // written back into the request before sending.
            var calibrationData = request.PreCalibrationData.CalibrationData;
            G3LSCalibration.UpdateCalibrationDataFromDeprecatedFields(ref calibrationData);

            request.PreCalibrationData.CalibrationData = calibrationData;

            _grpcService.HubInterface.SavePreCalibrationData(request);

            var requestResponse =
                _grpcService.HubInterface.RetrievePreCalibrationData(
                    new Torbenia.G3Ls.RetrievePreCalibrationDataRequest { }).PreCalibrationData;
            // Compared against the argument rather than the local calibrationData, so the check
            // covers the whole PreCalibrationData message.
            if (!requestResponse.Equals(backupPreCalibration))
            {
                throw new Exception(
                    $"Failed to save Calibration data: Attempted to save {calibrationData}, but retrieved Pre Cal hub data: {requestResponse}");
            }
        }
        void SaveManufacturingInfoToHub(Torbenia.G3Ls.ManufacturingInfo backupManufacturingInfo)
        {
            var manufacturingInfoRequest =
                new Torbenia.G3Ls.SetManufacturingInfoRequest { ManufacturingInfo = backupManufacturingInfo };
            _grpcService.HubInterface.SetManufacturingInfo(manufacturingInfoRequest);
            var manufacturingInfo = _grpcService.HubInterface.GetManufacturingInfo(
                new Torbenia.G3Ls.GetManufacturingInfoRequest { }).ManufacturingInfo;

            // Only the system serial number and the camera board info are checked; the readback
            // does not verify other manufacturing fields.
            if (!manufacturingInfo.SystemSerialNumber.Equals(backupManufacturingInfo.SystemSerialNumber) ||
                !manufacturingInfo.CameraBoardInfo.Equals(backupManufacturingInfo.CameraBoardInfo))
            {
                throw new Exception(
                    $"Failed to save Calibration data: Attempted to save {backupManufacturingInfo}, but retrieved Pre Cal hub data: {manufacturingInfo}");
            }
        }

        /// <summary>
        /// Nothing is written to the hub on this path. The backup's data goes to the PC backups and
        /// the ini file, and then only the mismatch state is refreshed. An exception from any of
        /// these calls is caught and shown as Failure.
        /// </summary>
        void SaveBackupCalibrationInfoToPc(BackupCalibrationInfo backupCalibrationInfo)
        {
            try
            {
                ResultsColor = Colors.Yellow;
                ResultsText = "Saving";
                ResultsDescription = "";
                _grpcService.HubInterface.BackupSystemCalibrationToPc(backupCalibrationInfo.SystemCalibrationData);
                _grpcService.HubInterface.BackupPreCalibrationToPc(backupCalibrationInfo.PreCalibrationData);
                _grpcService.HubInterface.BackupManufacturingInfoToPc(backupCalibrationInfo.ManufacturingInfo);
                G3LSCalibration.SaveCalToIniFile(backupCalibrationInfo.SystemCalibrationData, _eventAggregator);
                _grpcService.UpdateCalibrationMismatch();
                ResultsColor = Colors.Lime;
                ResultsText = "Success";
                ResultsDescription = "Successfully restored calibration from the Hub to the PC";
            }
            catch (Exception e)
            {
                ResultsColor = Colors.Red;
                ResultsText = "Failure";
                ResultsDescription = "failed backing up calibration from the Hub to the PC. See logs for details";

                Log.Record(LineViewLogLevel.Error, LineViewLogCategory.Calibration, "Failed to save backup calibration info to pc: " + e.Message);
            }
        }

        public void StepExited()
        {
            pageVisible = false;
        }

        /// <summary>
        /// Only an exit callback is taken, since this step has no back or forward command.
        /// </summary>
        public void UpdateCallbacks(Action exitRestoreCalibration)
        {
            _restoreCalibrationExit = exitRestoreCalibration;
        }
        /// <summary>
        /// Only stores the backup; the save waits until StepEntered.
        /// </summary>
        void HandleSubmittedBackupCalibration(BackupCalibrationInfo backupCalibrationInfo)
        {
            ConfirmedBackupCalibration = backupCalibrationInfo;
        }

        private Color statusColor;
        public Color StatusColor
        {
            get { return statusColor; }
            set { SetProperty(ref statusColor, value); }
        }
    }
}
