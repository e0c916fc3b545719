/*
 * Shows the confirmation page for restoring a chosen calibration backup. It listens for
 * SelectedBackupCalibrationChangedEvent, which the backup list step publishes with a Clone() of
 * the picked item. From that backup it fills the prompt texts and the ManufacturingInfoMissing
 * flag. Continuing publishes the selection as SubmitBackupCalibrationEvent, which the results step
 * stores and acts on when entered, and then calls the forward callback. Going back only calls the
 * back callback. The callbacks are null until UpdateCallbacks runs, and until then both commands
 * do nothing.
 */
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using static Torbenia.LineScan.LineView.Core.Log;
using Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views.RestoreCalibration;
using Prism.Commands;
using Prism.Events;
using System;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    public class ConfirmRestoreCalibrationStepViewModel : Prism.Mvvm.BindableBase, IBaseStepViewModel
    {
        /// <summary>
        /// Supplies the hub's current manufacturing info, whose serial number is copied onto each
        /// received backup.
        /// </summary>
        IG3lsHubGrpcClients _grpcService = null;
        private IEventAggregator _eventAggregator;
        Action _restoreCalibrationNavigatgeBack = null;
        Action _restoreCalibrationNavigatgeForward = null;
        Action _restoreCalibrationExit = null;

        /// <summary>
        /// Null until the first SelectedBackupCalibrationChangedEvent arrives. The list step
        /// publishes a Clone() of its item here, not the item itself.
        /// </summary>
        BackupCalibrationInfo _selectedBackupCalibrationInfo = null;
        string _confirmationTitleText = "";
        string _calibrationDataTitle = "";
        bool pageVisible = false;
        /// <summary>
        /// True when the received backup fails BackupCalibrationInfo.IsManufacturingInfoValid after
        /// the serial-number overwrite. It is reset to false on each new selection.
        /// </summary>
        bool _manufacturingInfoMissing = false;

        DelegateCommand _commandContinueRestoreCalibration = null;
        DelegateCommand _commandBackRestoreCalibrationStepper = null;
        public BackupCalibrationInfo SelectedBackupCalibrationInfo
        {
            get { return _selectedBackupCalibrationInfo; }
            set { SetProperty(ref _selectedBackupCalibrationInfo, value); }
        }
        public string ConfirmationTitleText
        {
            get { return _confirmationTitleText; }
            set { SetProperty(ref _confirmationTitleText, value); }
        }
        public string CalibrationDataTitle
        {
            get { return _calibrationDataTitle; }
            set { SetProperty(ref _calibrationDataTitle, value); }
        }
        public bool ManufacturingInfoMissing
        {
            get { return _manufacturingInfoMissing; }
            set { SetProperty(ref _manufacturingInfoMissing, value); }
        }
        /// <summary>
        /// Created on first get and reused afterwards, so bindings always see the same command
        /// instance.
        /// </summary>
        public DelegateCommand CommandContinueRestoreCliabrationStepper
        {
            get
            {
                return _commandContinueRestoreCalibration ?? (_commandContinueRestoreCalibration =
                    new DelegateCommand(ContinueRestoreCalibrationStepper));
            }
        }
        public DelegateCommand CommandBackRestoreCalibrationStepper
        {
            get
            {
                return _commandBackRestoreCalibrationStepper ?? (_commandBackRestoreCalibrationStepper =
                    new DelegateCommand(BackRestoreClibrationStepper));
            }
        }
        public ConfirmRestoreCalibrationStepViewModel(IEventAggregator ea, IG3lsHubGrpcClients grpcService)
        {
            _grpcService = grpcService;
            _eventAggregator = ea;

            // Each new pick in the list step replaces the shown backup and recomputes the texts
            // and the flag.
            _eventAggregator.GetEvent<SelectedBackupCalibrationChangedEvent>().Subscribe(ReceiveSelectedCalibrationInfo);

            Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Calibration, "DisplayBacked Up CalibrationStep View Module constructed");
        }

        /// <summary>
        /// Publishing before navigating means the results step stores the confirmed backup before
        /// the forward callback runs, because Prism's default subscription delivers on the
        /// publisher's thread. If no forward callback is set, nothing is published either.
        /// </summary>
        void ContinueRestoreCalibrationStepper()
        {
            if (_restoreCalibrationNavigatgeForward != null)
            {
                _eventAggregator.GetEvent<SubmitBackupCalibrationEvent>().Publish(SelectedBackupCalibrationInfo);
                _restoreCalibrationNavigatgeForward();
            }
        }
        /// <summary>
        /// Only navigates back. The selection and texts stay as they were, so returning shows the
        /// same backup.
        /// </summary>
        void BackRestoreClibrationStepper()
        {
            if (_restoreCalibrationNavigatgeBack != null) _restoreCalibrationNavigatgeBack();

        }

        public void StepEntered()
        {
            pageVisible = true;
        }

        public void StepExited()
        {
            pageVisible = false;
        }

        /// <summary>
        /// Parameter order is exit, back, forward. All three are replaced on each call, including
        /// with null.
        /// </summary>
        public void UpdateCallbacks(Action restoreClibrationExit, Action restoreCalibrationNavigateBack, Action restoreCalibrationNavigateForward)
        {
            _restoreCalibrationExit = restoreClibrationExit;
            _restoreCalibrationNavigatgeBack = restoreCalibrationNavigateBack;
            _restoreCalibrationNavigatgeForward = restoreCalibrationNavigateForward;

        }

        /// <summary>
        /// For example, a Hub-sourced backup titled X gives the prompt to copy from Hub X to the PC
        /// and the heading "Calibration Data on Hub". A source other than PC or Hub shows an error
        /// text instead.
        /// </summary>
        void ReceiveSelectedCalibrationInfo(BackupCalibrationInfo backupCalibrationInfo)
        {
            SelectedBackupCalibrationInfo = backupCalibrationInfo;
            ManufacturingInfoMissing = false;
            // The source decides the direction: PC backups go to the hub and Hub backups go to the
            // PC, matching the two save paths in the results step.
            switch (SelectedBackupCalibrationInfo.BackupSource)
            {
                case BackupCalibrationInfo.BackupSources.PC:
                    ConfirmationTitleText = "Are you sure you'd like to copy calibration from PC " + SelectedBackupCalibrationInfo.Title + " to the Hub?";
                    CalibrationDataTitle = "Calibration Data on PC";
                    break;
                case BackupCalibrationInfo.BackupSources.Hub:
                    ConfirmationTitleText = "Are you sure you'd like to copy calibration from Hub " + SelectedBackupCalibrationInfo.Title + " to the PC?";
                    CalibrationDataTitle = "Calibration Data on Hub";
                    break;
                default:
                    ConfirmationTitleText = $"Error: Unknown backup source {SelectedBackupCalibrationInfo.BackupSource}";
                    CalibrationDataTitle = "Error";
                    break;
            }

            // The serial number comes from the hub's current manufacturing info before validation,
            // so validity is judged with the live serial rather than the stored one. This is also
            // the value the results step later writes to the hub.
            SelectedBackupCalibrationInfo.ManufacturingInfo.SystemSerialNumber = _grpcService.CurrentManufacturingInfo.SystemSerialNumber;
            // An invalid result only logs a warning and sets the flag; continuing is not blocked
            // here.
            if (!BackupCalibrationInfo.IsManufacturingInfoValid(SelectedBackupCalibrationInfo.ManufacturingInfo))
            {
                Log.Record(LineViewLogLevel.Warn, LineViewLogCategory.Calibration,
                    "Manufacturing info for " + SelectedBackupCalibrationInfo.Title + " is invalid");
                ManufacturingInfoMissing = true;
            }
        }
    }
}
