/*
 * Runs the first step of restoring a calibration: it lists backups held on the PC and on the hub
 * and lets the user pick one. UpdateBackedUpCalibrations replaces both lists and attaches filters
 * that hide non-active backups unless the matching ShowAll flag is set. Picking an item in either
 * list publishes a Clone() of it as SelectedBackupCalibrationChangedEvent for the confirm step. It
 * also records the item as SelectedCalibration, which drives IsItemSelected. Continue and Exit
 * only invoke the callbacks passed to UpdateCallbacks and do nothing while those are null.
 */
using System;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using static Torbenia.LineScan.LineView.Core.Log;
using Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views.RestoreCalibration;
using Prism.Commands;
using Prism.Events;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    public class DisplayBackedUpCalibrationsStepViewModel : Prism.Mvvm.BindableBase, IBaseStepViewModel
    {
        IG3lsHubGrpcClients _grpcService = null;
        private IEventAggregator _eventAggregator;
        Action _restoreCalibrationNavigatgeForward = null;
        Action _restoreCalibrationExit = null;

        ObservableCollection<BackupCalibrationInfo> _pcCalibrations = new ObservableCollection<BackupCalibrationInfo>();
        ObservableCollection<BackupCalibrationInfo> _hubCalibrations = new ObservableCollection<BackupCalibrationInfo>();
        /// <summary>
        /// Shared by both lists, so the most recent pick from either list replaces it.
        /// </summary>
        BackupCalibrationInfo _selectedCalibration = null;
        bool _showAllPcCalibrations = false;
        bool _showAllHubCalibrations = false;

        DelegateCommand _commandContinueRestoreCalibration = null;
        DelegateCommand _commandExitCalibrationStepper = null;

        /// <summary>
        /// Default views over the current collections. They are null before the first
        /// UpdateBackedUpCalibrations call and replaced on each later call.
        /// </summary>
        CollectionView pcCalibrationCollectionView;
        CollectionView hubCalibrationCollectionView;

        public ObservableCollection<BackupCalibrationInfo> PcCalibrations
        {
            get => _pcCalibrations;
            set => SetProperty(ref _pcCalibrations, value);
        }

        public ObservableCollection<BackupCalibrationInfo> HubCalibrations
        {
            get => _hubCalibrations;
            set => SetProperty(ref _hubCalibrations, value);
        }

        public BackupCalibrationInfo SelectedCalibration
        {
            get => _selectedCalibration;
            set
            {
                SetProperty(ref _selectedCalibration, value);
                // IsItemSelected is computed from this property, so its change must be raised by
                // hand for bindings to update.
                RaisePropertyChanged(nameof(IsItemSelected));
            }
        }

        /// <summary>
        /// UpdateBackedUpCalibrations must run before this setter, because the setter refreshes
        /// pcCalibrationCollectionView. Refresh re-runs PcCalibrationViewFilter over every item, so
        /// the new flag takes effect at once.
        /// </summary>
        public bool ShowAllPcCalibrations
        {
            get => _showAllPcCalibrations;
            set
            {
                SetProperty(ref _showAllPcCalibrations, value);
                pcCalibrationCollectionView.Refresh();
                RaisePropertyChanged(nameof(PcCalibrations));
            }
        }

        /// <summary>
        /// Same as ShowAllPcCalibrations, but for the hub list and hubCalibrationCollectionView.
        /// </summary>
        public bool ShowAllHubCalibrations
        {
            get => _showAllHubCalibrations;
            set
            {
                SetProperty(ref _showAllHubCalibrations, value);
                hubCalibrationCollectionView.Refresh();
                RaisePropertyChanged(nameof(HubCalibrations));
            }
        }

        /// <summary>
        /// Stays true after the first pick, because the selection handlers ignore events that only
        /// remove items.
        /// </summary>
        public bool IsItemSelected => SelectedCalibration != null;
        public DelegateCommand CommandContinueRestoreCliabrationStepper
        {
            get
            {
                return _commandContinueRestoreCalibration ?? (_commandContinueRestoreCalibration =
                    new DelegateCommand(ContinueRestoreCalibrationStepper));
            }
        }

        public DelegateCommand CommandExitCalibrationStepper
        {
            get
            {
                return _commandExitCalibrationStepper ?? (_commandExitCalibrationStepper =
                    new DelegateCommand(ExitRestoreClibrationStepper));
            }
        }
        public DisplayBackedUpCalibrationsStepViewModel(IEventAggregator ea, IG3lsHubGrpcClients grpcService)
        {
            _grpcService = grpcService;
            _eventAggregator = ea;

            Log.Record(LineViewLogLevel.Debug, LineViewLogCategory.Calibration, "DisplayBacked Up CalibrationStep View Module constructed");
        }

        /// <summary>
        /// New collections are built from copies of the given lists, so later changes to those
        /// lists do not show. The views are fetched after the properties are reset because
        /// GetDefaultView returns a view tied to one collection instance, and the filters must sit
        /// on the new ones. The ShowAll flags keep their values across calls.
        /// </summary>
        public void UpdateBackedUpCalibrations(List<BackupCalibrationInfo> pcBackupCalibration,
            List<BackupCalibrationInfo> hubBackupCalibration)
        {
            PcCalibrations = new ObservableCollection<BackupCalibrationInfo>(pcBackupCalibration);
            HubCalibrations = new ObservableCollection<BackupCalibrationInfo>(hubBackupCalibration);

            pcCalibrationCollectionView = (CollectionView) CollectionViewSource.GetDefaultView(PcCalibrations);
            pcCalibrationCollectionView.Filter = PcCalibrationViewFilter;

            hubCalibrationCollectionView = (CollectionView) CollectionViewSource.GetDefaultView(HubCalibrations);
            hubCalibrationCollectionView.Filter = HubCalibrationViewFilter;
        }

        /// <summary>
        /// With ShowAllPcCalibrations false, an item whose IsActiveBackup is false is hidden and
        /// one whose IsActiveBackup is true is shown. With the flag true, every item is shown. An
        /// item that is not a BackupCalibrationInfo makes the cast throw, which is logged and the
        /// item is hidden.
        /// </summary>
        private bool PcCalibrationViewFilter(object item)
        {
            try
            {
                BackupCalibrationInfo calibrationInfo = (BackupCalibrationInfo)item;
                return ShowAllPcCalibrations ? true : calibrationInfo.IsActiveBackup;
            }
            catch (Exception e)
            {
                Log.Record(LineViewLogLevel.Error, LineViewLogCategory.Calibration, "Error filtering on calibratio info: " + e.Message);
                return false;
            }
        }
        /// <summary>
        /// Mirrors PcCalibrationViewFilter but reads ShowAllHubCalibrations.
        /// </summary>
        private bool HubCalibrationViewFilter(object item)
        {
            try
            {
                BackupCalibrationInfo calibrationInfo = (BackupCalibrationInfo)item;
                return ShowAllHubCalibrations ? true : calibrationInfo.IsActiveBackup;
            }
            catch (Exception e)
            {
                Log.Record(LineViewLogLevel.Error, LineViewLogCategory.Calibration, "Error filtering on calibratio info: " + e.Message);
                return false;
            }
        }
        /// <summary>
        /// The selection was already published when it was picked, so this only navigates.
        /// </summary>
        void ContinueRestoreCalibrationStepper()
        {
            if (_restoreCalibrationNavigatgeForward != null) _restoreCalibrationNavigatgeForward();
        }

        /// <summary>
        /// Leaves SelectedCalibration and both lists as they are; only the exit callback runs.
        /// </summary>
        void ExitRestoreClibrationStepper()
        {
            if (_restoreCalibrationExit != null) _restoreCalibrationExit();
        }

        public void StepEntered()
        {
        }

        public void StepExited()
        {
        }

        public void UpdateCallbacks(Action restoreCalibrationNavigateExit, Action restoreCalibrationNavigateForward)
        {
            _restoreCalibrationExit = restoreCalibrationNavigateExit;
            _restoreCalibrationNavigatgeForward = restoreCalibrationNavigateForward;
        }

        /// <summary>
        /// Only the first added item counts. An event with no added items, such as a pure
        /// deselection, leaves SelectedCalibration and the confirm step unchanged. The confirm step
        /// receives a Clone() result, so the object it edits is not this list's item.
        /// </summary>
        public void PcListViewSelectionChanged(SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                BackupCalibrationInfo selectedBackupCalibration = (BackupCalibrationInfo)e.AddedItems[0];
                _eventAggregator.GetEvent<SelectedBackupCalibrationChangedEvent>().Publish((BackupCalibrationInfo)selectedBackupCalibration.Clone());
                SelectedCalibration = selectedBackupCalibration;
            }
        }
        /// <summary>
        /// Same as PcListViewSelectionChanged, but for the hub list. Nothing here clears the other
        /// list's selection, so both lists can show a selected row while SelectedCalibration holds
        /// the latest pick.
        /// </summary>
        public void HubListViewSelectionChanged(SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                BackupCalibrationInfo selectedBackupCalibration = (BackupCalibrationInfo)e.AddedItems[0];
                _eventAggregator.GetEvent<SelectedBackupCalibrationChangedEvent>().Publish((BackupCalibrationInfo)selectedBackupCalibration.Clone());
                SelectedCalibration = selectedBackupCalibration;
            }
        }
    }
}
