/*
 * Runs the final save of a mat calibration as soon as its confirmation step is entered, and
 * reports each destination's outcome through paired success and fail flags.
 * RunFinalCalibrationAsync resets every flag and takes the proposed calibration from a delegate.
 * It then settles the backup folder name, backs the hub's pre-calibration and the system
 * calibration up to the PC, and uploads the backup files to S3 under a folder named after the
 * backup. Local and upload failures have separate catches, so a failed local backup does not stop
 * the uploads. Any other failure sets ShowSavedFailed instead. Either way, the calibration
 * mismatch is then updated and the results dialog is shown, and closing that dialog publishes the
 * exit-to-root event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using Torbenia.LineScan.LineView.Core.Services;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using Prism.Regions;
using static Torbenia.LineScan.LineView.Core.Log;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    public class ConfirmationStepViewModel : BindableBase, IBaseStepViewModel
    {
        private IG3lsHubGrpcClients _grpcService;
        private AwsService _awsService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRegionManager _regionManager;

        private readonly Func<CalibrationData> _requestProposedCalibrationData;

        private readonly Func<bool> _isUsingAnyCameraReplacement;

        private bool pageVisible = false;

        private bool _grpcConnected;

        private readonly Func<string> _incompleteCalibrationBackupDirString;

        public bool GRPCConnected
        {
            get { return _grpcConnected; }
            set { SetProperty(ref _grpcConnected, value); }
        }

        private bool _localSaveSuccess;

        public bool LocalSaveSuccess
        {
            get { return _localSaveSuccess; }
            set
            {
                SetProperty(ref _localSaveSuccess, value);
                // LocalSaveFail has no setter of its own, so its change notice is raised here on
                // every set, even when SetProperty found the value unchanged.
                RaisePropertyChanged(nameof(LocalSaveFail));
            }
        }

        /// <summary>
        /// This is always the negation of LocalSaveSuccess; HubSaveFail and AwsSaveFail pair with
        /// their flags in the same way.
        /// </summary>
        public bool LocalSaveFail { get { return !_localSaveSuccess; } }

        private bool _hubSaveSuccess;

        public bool HubSaveSuccess
        {
            get { return _hubSaveSuccess; }
            set
            {
                SetProperty(ref _hubSaveSuccess, value);
                RaisePropertyChanged(nameof(HubSaveFail));
            }
        }

        public bool HubSaveFail { get { return !_hubSaveSuccess; } }

        private bool _awsSaveSuccess;

        public bool AwsSaveSuccess
        {
            get { return _awsSaveSuccess; }
            set
            {
                SetProperty(ref _awsSaveSuccess, value);
                RaisePropertyChanged(nameof(AwsSaveFail));
            }
        }

        public bool AwsSaveFail { get { return !_awsSaveSuccess; } }

        public bool _showSavedSuccess = false;

        public bool ShowSavedSuccess
        {
            get
            {
                return _showSavedSuccess;
            }

            set
            {
                SetProperty(ref _showSavedSuccess, value);
            }
        }

        public bool _showSavedFailed = false;

        public bool ShowSavedFailed
        {
            get
            {
                return _showSavedFailed;
            }

            set
            {
                SetProperty(ref _showSavedFailed, value);
            }
        }

        private bool _inputAndVerificationDialogVisible = false;

        public bool InputAndVerificationDialogVisible
        {
            get { return _inputAndVerificationDialogVisible; }
            set { SetProperty(ref _inputAndVerificationDialogVisible, value); }
        }

        private bool _navigationEnabled;

        public bool NavigationEnabled
        {
            get { return _navigationEnabled; }
            set { SetProperty(ref _navigationEnabled, value); }
        }

        private DelegateCommand _commandContinueOverviewStepper;
        public DelegateCommand CommandContinueOverviewStepper
        {
            get { return _commandContinueOverviewStepper ?? (_commandContinueOverviewStepper = new DelegateCommand(ContinueOverviewStepper)); }
        }

        private DelegateCommand _commandBackOverviewStepper;
        public DelegateCommand CommandBackCameraAlignStepper
        {
            // This reuses the _commandBackOverviewStepper field and publishes the same back event
            // that the overview stepper receives.
            get { return _commandBackOverviewStepper ?? (_commandBackOverviewStepper = new DelegateCommand(BackCameraAlignStepper)); }
        }

        private DelegateCommand _commandExitCalibrationStepper;
        public DelegateCommand CommandExitCalibrationStepper
        {
            get { return _commandExitCalibrationStepper ?? (_commandExitCalibrationStepper = new DelegateCommand(ExitCalibrationStepper)); }
        }

        private DelegateCommand _commandSaveCalibration;
        public DelegateCommand CommandSaveCalibration
        {
            get { return _commandSaveCalibration ?? (_commandSaveCalibration = new DelegateCommand(SaveCalibration)); }
        }

        private DelegateCommand _commandCloseSaveResultsDialog;
        public DelegateCommand CommandCloseSaveResultsDialog
        {
            get { return _commandCloseSaveResultsDialog ?? (_commandCloseSaveResultsDialog = new DelegateCommand(CloseSaveResultsDialog)); }
        }

        /// <summary>
        /// The three delegates are stored, not invoked, so the proposed calibration, the
        /// camera-replacement flag and the backup folder are read only when a save runs.
        /// </summary>
        public ConfirmationStepViewModel(IRegionManager regionManager, IEventAggregator ea, AwsService awsService, IG3lsHubGrpcClients grpcService, Func<CalibrationData> requestProposedCalibrationData, Func<bool> isUsingAnyCameraReplacement, Func<string> incompleteCalibrationBackupDirString)
        {
            _regionManager = regionManager;
            _awsService = awsService;
            _grpcService = grpcService;
            _eventAggregator = ea;
            _requestProposedCalibrationData = requestProposedCalibrationData;
            _isUsingAnyCameraReplacement = isUsingAnyCameraReplacement;
            _incompleteCalibrationBackupDirString = incompleteCalibrationBackupDirString;

            RaisePropertyChanged("IsPlane1");
            RaisePropertyChanged("IsPlane2");

            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe(connected => { this.GRPCConnected = connected; });
            // The flag is seeded after subscribing, so it starts from the client's current state.
            GRPCConnected = _grpcService.Connected;

            Log.Record(LineViewLogLevel.Information, LineViewLogCategory.General, "Confirmation Step View Module constructed");
        }

        private async void SaveCalibration()
        {
            // Both the save command and StepEntered start the run here without waiting on it, and
            // the flags and dialog report the result once it completes.
            await RunFinalCalibrationAsync();
        }

        private async System.Threading.Tasks.Task RunFinalCalibrationAsync()
        {
            // Every flag is reset first, so a repeated save shows only the new run's results.
            LocalSaveSuccess = false;
            HubSaveSuccess = false;
            AwsSaveSuccess = false;
            ShowSavedSuccess = false;
            ShowSavedFailed = false;

            List<string> pdfs = new List<string>();

            try
            {

                CalibrationData proposedCalibrationData = _requestProposedCalibrationData?.Invoke();
                // The date is read and discarded, so a null calibration, or a date that fails to
                // convert, ends in the outer catch before any folder is moved or any file is
                // written.
                _ = proposedCalibrationData.CalibrationDate.ToDateTime();
                // Image Input wrote this calibration to the hub and read it back before this step.
                HubSaveSuccess = true;

                // If the delegate is null the path is null, and the Contains call below then
                // throws into the outer catch.
                var backupPath = _incompleteCalibrationBackupDirString?.Invoke();

                string newBackupPath = "";
                string timeStampPath = "";
                // A folder still marked _INCOMPLETE is renamed without the marker, and its whole
                // new name becomes the timestamp: .../Run7_INCOMPLETE moves to .../Run7 and the
                // timestamp is Run7. Any other folder stays in place and its name is cut at the
                // last underscore, so .../Run7_B gives Run7. A name with no underscore, or a
                // rename onto a folder that already exists, throws into the outer catch.
                if (backupPath.Contains("_INCOMPLETE"))
                {
                    newBackupPath = backupPath.Replace("_INCOMPLETE", "");
                    Directory.Move(backupPath, newBackupPath);

                    timeStampPath = Path.GetFileName(newBackupPath);
                }
                else
                {
                    newBackupPath = backupPath;
                    timeStampPath = Path.GetFileName(newBackupPath);
                    timeStampPath = timeStampPath.Substring(0, timeStampPath.LastIndexOf('_'));
                }

                string machineName = Environment.MachineName;

                // Every file name shares the timestamp prefix inside the settled folder; with
                // timestamp Run7 the system calibration is .../Run7/Run7-SystemCalibration.bin.
                string calFileName = Path.Combine(newBackupPath, $"{timeStampPath}-SystemCalibration.bin");
                string calFileNameCal = Path.Combine(newBackupPath, $"{timeStampPath}-SystemCalibration.cal");

                string preCalFileName = Path.Combine(newBackupPath, $"{timeStampPath}-PreCalibration.bin");

                string manFileName = Path.Combine(newBackupPath, $"{timeStampPath}-ManufacturingInfo.bin");

                string originalPreCalibrationFileName_Json = Path.Combine(newBackupPath, $"{timeStampPath}-OriginalPreCalibrationBeforeCamReplacements.json");
                string originalManufacturingInfoFileName_Json = Path.Combine(newBackupPath, $"{timeStampPath}-OriginalManufacturingInfoBeforeCamReplacements.json");
                string updatedManufacturingInfoFileName_Json = Path.Combine(newBackupPath, $"{timeStampPath}-UpdatedManufacturingInfo.json");

                SetSystemCalibrationRequest systemCalFile = new SetSystemCalibrationRequest() { CalibrationData = proposedCalibrationData };
                // The pre-calibration is fetched from the hub synchronously on each save, and a
                // failure here also lands in the outer catch.
                PreCalibrationData hubPreCalibrationData = (_grpcService.HubInterface.RetrievePreCalibrationData(new RetrievePreCalibrationDataRequest()).PreCalibrationData);
                SavePreCalibrationDataRequest preCalFile = new SavePreCalibrationDataRequest() { PreCalibrationData = hubPreCalibrationData };
                SavePreCalibrationDataRequest originalPreCalFileJsonOut = new SavePreCalibrationDataRequest();
                SetManufacturingInfoRequest originalManInfoJsonOut = new SetManufacturingInfoRequest();
                SetManufacturingInfoRequest updatedManInfoJsonOut = new SetManufacturingInfoRequest();

                // This runs before the backups, so the system calibration written to the PC is
                // whatever this call leaves in systemCalFile.
                G3LSCalibration.UpdateCalibrationDataFromDeprecatedFields(ref systemCalFile);

                // A missing delegate counts as no camera replacement, which skips the three JSON
                // uploads and the manufacturing-info event.
                bool isUsingAnyCameraReplacement = _isUsingAnyCameraReplacement?.Invoke() ?? false;

                // The local backup has its own catch, so a failure here leaves LocalSaveSuccess
                // false while the S3 uploads still run.
                try
                {
                    _grpcService.HubInterface.BackupPreCalibrationToPc(preCalFile.PreCalibrationData);
                    _grpcService.HubInterface.BackupSystemCalibrationToPc(systemCalFile.CalibrationData);

                    Log.Record(LineViewLogLevel.Information, LineViewLogCategory.File, "Mat Calibration and Alignment saved files Locally successfully:" + timeStampPath);
                    LocalSaveSuccess = true;
                }
                catch (Exception e)
                {
                    Log.Record(LineViewLogLevel.Error, LineViewLogCategory.File, "Mat Calibration and Alignment - Failed to save to PC: " + e.Message);
                }

                // Uploads run one after another under the key prefix mat-calibration/ plus the
                // timestamp, and the first one that throws skips the rest and leaves
                // AwsSaveSuccess false.
                try
                {
                    await _awsService.SendToS3(calFileName, "mat-calibration/" + timeStampPath, Path.GetFileName(calFileName));
                    await _awsService.SendToS3(preCalFileName, "mat-calibration/" + timeStampPath, Path.GetFileName(preCalFileName));

                    await _awsService.SendToS3(manFileName, "mat-calibration/" + timeStampPath, Path.GetFileName(manFileName));

                    // Every PDF in the settled folder is uploaded, whatever its name, and a folder
                    // with none simply uploads nothing here.
                    pdfs = Directory.GetFiles(newBackupPath, "*.pdf").ToList();

                    foreach (var pdf in pdfs)
                    {
                        await _awsService.SendToS3(pdf, "mat-calibration/" + timeStampPath, Path.GetFileName(pdf));
                    }

                    if (isUsingAnyCameraReplacement)
                    {
                        await _awsService.SendToS3(originalPreCalibrationFileName_Json, "mat-calibration/" + timeStampPath, Path.GetFileName(originalPreCalibrationFileName_Json));
                        await _awsService.SendToS3(originalManufacturingInfoFileName_Json, "mat-calibration/" + timeStampPath, Path.GetFileName(originalManufacturingInfoFileName_Json));
                        await _awsService.SendToS3(updatedManufacturingInfoFileName_Json, "mat-calibration/" + timeStampPath, Path.GetFileName(updatedManufacturingInfoFileName_Json));
                    }

                    AwsSaveSuccess = true;
                }
                catch (Exception e)
                {
                    Log.Record(LineViewLogLevel.Error, LineViewLogCategory.Auth, "Mat Calibration and Alignment - Failed to upload to AWS: " + e.Message);
                }
                Log.Record(LineViewLogLevel.Information, LineViewLogCategory.Auth, "AWS S3 Send Completed...");

                // This is reached whenever the outer steps complete, whatever LocalSaveSuccess and
                // AwsSaveSuccess hold, so the per-destination flags carry the detail.
                ShowSavedSuccess = true;

                // The event is published only after the uploads are attempted, and only when a
                // camera replacement is in use.
                if(isUsingAnyCameraReplacement)
                {
                    _eventAggregator.GetEvent<UpdateManufacturingInfoEvent>().Publish();
                }
            }
            catch (Exception e)
            {
                ShowSavedFailed = true;
                Log.Record(LineViewLogLevel.Warning, LineViewLogCategory.File, "Failed to SaveMatCalibration(): " + e.Message);
                ShowSavedFailed = true;
            }

            // This sits outside the outer try, so the mismatch update and the dialog happen after
            // a failed save as well as a successful one.
            _grpcService.UpdateCalibrationMismatch();

            InputAndVerificationDialogVisible = true;
        }

        private void CloseSaveResultsDialog()
        {
            InputAndVerificationDialogVisible = false;

            // Closing the results dialog is the only place in this class that publishes
            // ExitToRootCalibration.
            _eventAggregator.GetEvent<ExitToRootCalibration>().Publish();
        }

        private void ContinueOverviewStepper()
        {
            _eventAggregator.GetEvent<CalAndAlignOverviewStepperContinueEvent>().Publish();
        }

        private void BackCameraAlignStepper()
        {
            _eventAggregator.GetEvent<CalAndAlignOverviewStepperBackEvent>().Publish();
        }

        private void ExitCalibrationStepper()
        {
            _regionManager.RequestNavigate("MainCalibrationRegion", "CalibrationSplashScreen");
        }

        public void StepEntered()
        {
            pageVisible = true;
            // Saving starts on every entry to the step, so re-entering runs the whole save again,
            // including the folder rename check.
            SaveCalibration();
        }

        public void StepExited()
        {
            pageVisible = false;
        }

        public void CleanStep()
        {
            return;
        }
    }
}
