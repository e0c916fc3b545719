/*
 * List control for backed-up calibrations that keeps its ListView selection and the bindable
 * SelectedCalibration property in step both ways. A user selection updates the property and raises
 * CalibrationSelectionChanged. A value set through the property, for example by a two-way binding,
 * updates the list without raising that event. The _isInternalChange flag breaks the loop between
 * the ListView's SelectionChanged and the property-changed callback. PcCalibrations and
 * ShowAllPcCalibrations are plain bindable inputs that default to null and false.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views.RestoreCalibration
{
    /// <summary>
    /// Interaction logic for BackedUpCalibrationsList.xaml
    /// </summary>
    public partial class BackedUpCalibrationsList : UserControl
    {
        /// <summary>
        /// True while one side of the selection sync is writing to the other, so the echo that
        /// results is ignored.
        /// </summary>
        private bool _isInternalChange;

        public event EventHandler<SelectionChangedEventArgs> CalibrationSelectionChanged;
        public static readonly DependencyProperty PcCalibrationsProperty =
    DependencyProperty.Register("PcCalibrations",
                                typeof(ObservableCollection<BackupCalibrationInfo>),
                                typeof(BackedUpCalibrationsList),
                                new PropertyMetadata(null));

        // CLR wrapper so you can do PcCalibrations = … in XAML or code
        public ObservableCollection<BackupCalibrationInfo> PcCalibrations
        {
            get => (ObservableCollection<BackupCalibrationInfo>)GetValue(PcCalibrationsProperty);
            set => SetValue(PcCalibrationsProperty, value);
        }

        public static readonly DependencyProperty ShowAllPcCalibrationsProperty =
    DependencyProperty.Register("ShowAllPcCalibrations",
                                typeof(bool),
                                typeof(BackedUpCalibrationsList),
                                new PropertyMetadata(false));

        // CLR wrapper so you can do ShowAllPcCalibrations = … in XAML or code
        public bool ShowAllPcCalibrations
        {
            get => (bool)GetValue(ShowAllPcCalibrationsProperty);
            set => SetValue(ShowAllPcCalibrationsProperty, value);
        }
        public BackedUpCalibrationsList()
        {
            InitializeComponent();
        }

        private void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The flag is set when the callback below pushes a value into the list, so a
            // programmatic selection neither rewrites the property nor raises
            // CalibrationSelectionChanged.
            if (_isInternalChange) return;

            _isInternalChange = true;
            try
            {
                if (e.AddedItems.Count > 0)
                {
                    // Only the first added item is used, and an item that is not a
                    // BackupCalibrationInfo becomes null.
                    var backupCalInfo = e.AddedItems[0] as BackupCalibrationInfo;
                    SelectedCalibration = backupCalInfo;  // DP now holds our item
                    // Raised only when an item is added, not when the selection is cleared.
                    CalibrationSelectionChanged?.Invoke(this, e);
                }
                else if (e.RemovedItems.Count > 0)
                {
                    // No items left selected? clear DP
                    SelectedCalibration = null;
                }
            }
            finally
            {
                // Reset in finally so that an exception from a subscriber cannot leave the flag
                // stuck and block later syncing.
                _isInternalChange = false;
            }
        }

        // DependencyProperty registration
        public static readonly DependencyProperty SelectedCalibrationProperty =
            DependencyProperty.Register(
                nameof(SelectedCalibration),
                typeof(BackupCalibrationInfo),
                typeof(BackedUpCalibrationsList),
                new FrameworkPropertyMetadata(
                    defaultValue: null,
                    flags: FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                    propertyChangedCallback: OnSelectedCalibrationChanged
                )
            );

        // CLR wrapper—setting also works in simple bindings
        public BackupCalibrationInfo SelectedCalibration
        {
            get => (BackupCalibrationInfo)GetValue(SelectedCalibrationProperty);
            set => SetValue(SelectedCalibrationProperty, value);
        }

        // Called whenever someone sets SelectedCalibration (back-end or VM binding)
        private static void OnSelectedCalibrationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ctl = (BackedUpCalibrationsList)d;
            // When the change came from listView_SelectionChanged the flag is already set, so the
            // list is left as it is.
            if (!ctl._isInternalChange)
            {
                ctl._isInternalChange = true;
                
                try
                {
                    // Any SelectionChanged raised while this assignment runs returns early because
                    // the flag is set.
                    ctl.backupCalibrationList.SelectedItem = e.NewValue;
                }
                finally
                {
                    ctl._isInternalChange = false;
                }
            }
        }

        // Public method to reset the selection
        public void ClearSelection()
        {
            // With an item selected, this raises SelectionChanged with only removed items, which
            // also clears SelectedCalibration.
            backupCalibrationList.SelectedItems.Clear();
        }
    }
}
