/*
 * Code-behind for the main window and a Boolean-to-Visibility multi-value converter. When a view
 * model arrives as DataContext, the window gives it delegates for entering and leaving full screen
 * and for forcing menu navigation, and it starts the AWS connection once. That connection starts
 * from either the DataContext handler or the Loaded handler, and the shared
 * IsAwsInitializationSent flag keeps it to one start. Menu selections are mapped by item name to a
 * title and a page key for the view model's Navigate. StateClosed tracks the slide-out menu across
 * the button and selection handlers.
 */
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Services;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using LineViewSettings = Torbenia.LineScan.LineView.Core.Settings;

namespace Torbenia.LineScan.LineView
{
    public partial class MainWindow : Window
    {
      

        /// <summary>
        /// Set to true before ConnectToAws is awaited, so whichever of onDataContextChanged or
        /// Window_LoadedAsync runs second sees true and does not start a second connection while
        /// the first is still pending.
        /// </summary>
        private bool IsAwsInitializationSent = false;
        /// <summary>
        /// True means the slide-out menu is closed. It is flipped after every OpenMenu or CloseMenu
        /// storyboard starts, so it must stay in step with the animations.
        /// </summary>
        private bool StateClosed = true;
        /// <summary>
        /// Stays null until a non-null DataContext is received; Window_LoadedAsync and
        /// Window_Closing check it before use.
        /// </summary>
        private MainWindowViewModel _thisViewModel;

        Color TORBENIA_Green;
        Color TORBENIA_Magenta;
        Color TORBENIA_Grey;

        public MainWindow()
        {
            InitializeComponent();
            // The RGB values are fixed here, after InitializeComponent, rather than read from XAML
            // resources.
            TORBENIA_Green = Color.FromRgb(118, 195, 55);
            TORBENIA_Magenta = Color.FromRgb(220, 12, 98);
            TORBENIA_Grey = Color.FromRgb(158, 159, 163);
            // The handler is attached after InitializeComponent, so a later SetViewModel call is
            // what fills in the view model and its delegates.
            this.DataContextChanged += onDataContextChanged;
        }

        /// <summary>
        /// Each delegate is assigned only when the view model's slot is still null, so a delegate
        /// already present on the view model is never overwritten.
        /// </summary>
        private async void onDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext != null)
            {
                // This is a direct cast, so a DataContext of any other type throws
                // InvalidCastException here.
                _thisViewModel = (MainWindowViewModel)DataContext;
                if (_thisViewModel.RequestEnterFullScreen == null)
                {
                    _thisViewModel.RequestEnterFullScreen = () =>
                    {
                        // An already maximized window is first set back to Normal, so that setting
                        // Maximized after WindowStyle.None applies as a fresh state change.
                        if (LineViewMainWindow.WindowState == WindowState.Maximized)
                        {
                            LineViewMainWindow.WindowState = WindowState.Normal;
                        }
                        LineViewMainWindow.WindowStyle = WindowStyle.None;
                        LineViewMainWindow.WindowState = WindowState.Maximized;
                        LineViewMainWindow.ResizeMode = ResizeMode.NoResize;
                        (FindResource("EnterFullScreen") as System.Windows.Media.Animation.Storyboard).Begin();
                    };
                }

                if (_thisViewModel.RequestExitFullScreen == null)
                {

                    // The caller passes in the window state to return to, and border, resizing and
                    // Topmost are reset before the exit storyboard runs.
                    _thisViewModel.RequestExitFullScreen = (startupWindowState)=>
                    {
                        LineViewMainWindow.WindowStyle = WindowStyle.SingleBorderWindow;
                        LineViewMainWindow.ResizeMode = ResizeMode.CanResize;
                        LineViewMainWindow.WindowState = startupWindowState;
                        LineViewMainWindow.Topmost = false;
                        (FindResource("ExitFullScreen") as System.Windows.Media.Animation.Storyboard).Begin();
                    }; 
                }

                if (IsAwsInitializationSent == false)
                {
                    IsAwsInitializationSent = true;
                    // ForceNavigateToItem is only assigned after this await completes, so it stays
                    // null while the connection is in progress.
                    await _thisViewModel.ConnectToAws();

                    if (_thisViewModel.ForceNavigateToItem == null)
                        _thisViewModel.ForceNavigateToItem = (navigationItemName) =>
                        {
                            bool bRetValue = false;
                            // This placeholder has an empty Name, so when no menu item matches,
                            // the check below fails and the delegate returns false without
                            // changing the selection.
                            ListViewItem forceSelectItem = new ListViewItem();
                            // The foreach casts every menu entry to ListViewItem. For example,
                            // passing "ItemAlarms" selects the item with that Name and returns
                            // true, while an unknown name returns false.
                            foreach (ListViewItem item in ListViewMenu.Items)
                            {
                                if (item.Name == navigationItemName)
                                {
                                    forceSelectItem = item;
                                    break;
                                }
                            }

                            if (string.IsNullOrEmpty(forceSelectItem.Name) == false)
                            {
                                ListViewMenu.SelectedItem = forceSelectItem;
                                bRetValue = true;
                            }

                            return bRetValue;
                        };
                   
                }
            }
        }

        /// <summary>
        /// The storyboard is chosen from the current state, and the state is flipped afterwards, so
        /// each click alternates between opening and closing the menu.
        /// </summary>
        private void ButtonMenu_Click(object sender, RoutedEventArgs e)
        {
            if (StateClosed)
            {
                (FindResource("OpenMenu") as System.Windows.Media.Animation.Storyboard).Begin();
            }
            else
            {
                (FindResource("CloseMenu") as System.Windows.Media.Animation.Storyboard).Begin();
            }
            StateClosed = !StateClosed;
        }

        private void ListViewMenu_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Picking any menu entry closes an open menu before navigation, and this happens even
            // when the selection turns out to be null below.
            if(!StateClosed)
            {
                (FindResource("CloseMenu") as System.Windows.Media.Animation.Storyboard).Begin();
                StateClosed = !StateClosed;
            }

            var viewModel = (MainWindowViewModel)DataContext;

            // A cleared selection stops here, with no title change and no navigation.
            if ((ListViewItem)((ListView)sender).SelectedItem == null)
                return;

            // The item's Name picks the title text and the page key for Navigate. For example,
            // "ItemLLC" shows "Low Level Calibration" and navigates to "LowLevelCalibrationPage".
            // A name with no matching case only logs nothing and leaves the current page as it is.
            switch(((ListViewItem)((ListView)sender).SelectedItem).Name)
            {
                case "ItemProfileViewer":
                    Log.Record(Log.LineViewLogLevel.Info, Log.LineViewLogCategory.Application, "Navigate to Profile Viewer");
                    ModuleTitleBlock.Text = "Profile Viewer";
                    viewModel.Navigate("ProfileViewerView");
                    break;
                case "ItemEventView":
                    Log.Record(Log.LineViewLogLevel.Info, Log.LineViewLogCategory.Application, "Navigate to Event Viewer");
                    ModuleTitleBlock.Text = "Event Viewer";
                    viewModel.Navigate("EventViewerPage");
                    break;
                case "ItemReferenceCompare":
                    Log.Record(Log.LineViewLogLevel.Info, Log.LineViewLogCategory.Application, "Navigate to Lens Alignment");
  
                    // The title for the reference-compare page depends on the configured operating
                    // mode, but every mode navigates to the same "ReferenceCompareView".
                    switch (LineViewSettings.LineViewMode)
                    {
                        case UserSettingsService.LineViewOperatingModes.DevLensAlign:
                            ModuleTitleBlock.Text = "Lens Alignment";
                            ListViewMenu.SelectedItem = ItemReferenceCompare;
                            break;
                        case UserSettingsService.LineViewOperatingModes.DevCamAssembly:
                            ModuleTitleBlock.Text = "Full Camera Assembly";
                            ListViewMenu.SelectedItem = ItemReferenceCompare;
                            break;
                        default:
                            // Modes other than the two development modes get a combined title.
                            ModuleTitleBlock.Text = "Development Lens Alignment / Cam Assembly";
                            break;
                    }
                    viewModel.Navigate("ReferenceCompareView");
                    break;
                case "HubFunctional":
                    Log.Record(Log.LineViewLogLevel.Info, Log.LineViewLogCategory.Application, "Navigate to Hub Functional");
                    ModuleTitleBlock.Text = "Hub Functional Tests";
                    viewModel.Navigate("HubFunctionalPage");
                    break;
                case "ItemCameraAlign":
                    Log.Record(Log.LineViewLogLevel.Info, Log.LineViewLogCategory.Application, "Navigate to Camera Align");
                    ModuleTitleBlock.Text = "Camera Alignment";
                    viewModel.Navigate("CameraAlignPage");
                    break;
                case "ItemLeft":
                    Log.Record(Log.LineViewLogLevel.Info, Log.LineViewLogCategory.Application, "Navigate to Scanner Bank 1 Left screen");
                    ModuleTitleBlock.Text = "Scanner Bank 1 Left";
                    viewModel.Navigate("ScannerBankLeftPage");
                    break;
                case "ItemRight":
                    Log.Record(Log.LineViewLogLevel.Info, Log.LineViewLogCategory.Application, "Navigate to Scanner Bank 2 Right screen");
                    ModuleTitleBlock.Text = "Scanner Bank 2 Right";
                    viewModel.Navigate("ScannerBankRightPage");
                    break;

                case "ItemAlarms":
                    Log.Record(Log.LineViewLogLevel.Info, Log.LineViewLogCategory.Application, "Navigate Alarms page");
                    ModuleTitleBlock.Text = "Alarms";
                    viewModel.Navigate("AlarmsView");
                    break;
                case "ItemCalibrationEditor":
                    Log.Record(Log.LineViewLogLevel.Info, Log.LineViewLogCategory.Application, "Navigate to Calibration Editor");
                    ModuleTitleBlock.Text = "Calibration Editor";
                    viewModel.Navigate("CalibrationEditorPage");
                    break;
                case "ItemLLC":
                    Log.Record(Log.LineViewLogLevel.Info, Log.LineViewLogCategory.Application, "Navigate to Low Level Calibration screen");
                    ModuleTitleBlock.Text = "Low Level Calibration";
                    viewModel.Navigate("LowLevelCalibrationPage");
                    break;
                case "ItemPreCalibration":
                    Log.Record(Log.LineViewLogLevel.Info, Log.LineViewLogCategory.Application, "Navigate to Pre Calibration screen");
                    ModuleTitleBlock.Text = "Pre Calibration";
                    viewModel.Navigate("PreCalibrationPage");
                    break;
                case "ItemMatCalibrationAndCamAlign":
                    Log.Record(Log.LineViewLogLevel.Info, Log.LineViewLogCategory.Application, "Navigate to Calibration screen");
                    ModuleTitleBlock.Text = "Calibration and Camera Alignment";
                    viewModel.Navigate("CalibrationRootView");
                    break;
                case "ItemAccount":
                    Log.Record(Log.LineViewLogLevel.Info, Log.LineViewLogCategory.Application, "Navigate to User Account screen");
                    ModuleTitleBlock.Text = "User Account";
                    viewModel.Navigate("UserAccountPage");
                    break;
                case "ItemInfo":
                    Log.Record(Log.LineViewLogLevel.Info, Log.LineViewLogCategory.Application, "Navigate to Info screen");
                    ModuleTitleBlock.Text = "Version Info";
                    viewModel.Navigate("InfoView");
                    break;
                case "ItemSerialControls":
                    Log.Record(Log.LineViewLogLevel.Info, Log.LineViewLogCategory.Application, "Navigate to Camera Serial Controls screen");
                    ModuleTitleBlock.Text = "Camera Serial Controls";
                    viewModel.Navigate("SerialControlsPage");
                    break;
            }
        }

        public void SetViewModel(MainWindowViewModel vm)
        {
            // Setting DataContext raises DataContextChanged, which runs onDataContextChanged to
            // wire the delegates and start the AWS connection.
            DataContext = vm;
        }

        public void SetFirstPage()
        {
            // Both ProfileViewer and HubForTestCameras open the Profile Viewer entry, and any mode
            // without a case falls back to ItemInfo. The title set here is provisional: if the
            // selection reaches ListViewMenu_SelectionChanged, that handler sets it again, for
            // example to "Version Info" for ItemInfo.
            switch (LineViewSettings.LineViewMode)
            {
                case UserSettingsService.LineViewOperatingModes.ProfileViewer:
                    ModuleTitleBlock.Text = "Profile Viewer";
                    ListViewMenu.SelectedItem = ItemProfileViewer;
                    break;
                case UserSettingsService.LineViewOperatingModes.HubForTestCameras:
                    ModuleTitleBlock.Text = "Profile Viewer";
                    ListViewMenu.SelectedItem = ItemProfileViewer;
                    break;
                case UserSettingsService.LineViewOperatingModes.DevLensAlign:
                    ModuleTitleBlock.Text = "Lens Alignment";
                    ListViewMenu.SelectedItem = ItemReferenceCompare;
                    break;
                case UserSettingsService.LineViewOperatingModes.DevCamAssembly:
                    ModuleTitleBlock.Text = "Full Camera Assembly";
                    ListViewMenu.SelectedItem = ItemReferenceCompare;
                    break;
                case UserSettingsService.LineViewOperatingModes.HubFunctionalTest:
                    ModuleTitleBlock.Text = "Hub Functional Tests";
                    ListViewMenu.SelectedItem = HubFunctional;
                    break;
                case UserSettingsService.LineViewOperatingModes.DevPreCalibrateTest:
                    ModuleTitleBlock.Text = "Pre Calibration";
                    ListViewMenu.SelectedItem = ItemPreCalibration;
                    break;
                default:
                    ModuleTitleBlock.Text = "Info";
                    ListViewMenu.SelectedItem = ItemInfo;
                    break;
            }
        }

        private async void Window_LoadedAsync(object sender, RoutedEventArgs e)
        {
            // The connection starts here only when a view model is already present and
            // onDataContextChanged has not already begun it. Without a view model, nothing happens
            // on load.
            if(this._thisViewModel != null && IsAwsInitializationSent == false)
            {
                IsAwsInitializationSent = true;
                await _thisViewModel.ConnectToAws();
            }

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // If no view model was ever received, closing the window skips this command.
            _thisViewModel?.WindowClosing.Execute();
        }
    }

    /// <summary>
    /// Combines several bound values into one Visibility for multi-bindings.
    /// </summary>
    internal class MultiBooleanToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Boolean visible = true;

            // Values that are not bool, such as null or DependencyProperty.UnsetValue, are skipped
            // instead of counting as false. An empty array therefore gives Visible, as does [true,
            // "x"], while [true, false] gives Collapsed.
            foreach (object value in values)
            {
                if (value is Boolean)
                {
                    // Need to AND all of them...
                    visible = visible && (Boolean)value;
                }
            }

            return (visible == true) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The converter supports one-way bindings only, so any attempt to push a value back
            // throws.
            throw new NotSupportedException();
        }
    }
}
