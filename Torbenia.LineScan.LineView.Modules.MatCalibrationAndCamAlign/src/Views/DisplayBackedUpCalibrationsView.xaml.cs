using Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels;
using MaterialDesignThemes.Wpf;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views
{
    /// <summary>
    /// Interaction logic for DisplayBackedUpCalibrationsStepView.xaml
    /// </summary>
    public partial class DisplayBackedUpCalibrationsStepView : UserControl
    {
        DisplayBackedUpCalibrationsStepViewModel displayBackedUpCalibrationsStepViewModel;
        public DisplayBackedUpCalibrationsStepView()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// Choosing in one list clears the other so only one calibration set is selected across
        /// both lists.
        /// </summary>
        private void PcListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Clears the selection changed event triggered from the other list view so we don't have multiple cal sets selected at 1 time
            hubBackupCalibrationList.SelectedItems.Clear();
            // Throws if no DataContext has been assigned yet, since the field is then still null.
            displayBackedUpCalibrationsStepViewModel.PcListViewSelectionChanged(e);
        }

        private void HubListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //Clears the selection changed event triggered from the other list view so we don't have multiple cal sets selected at 1 time
            pcBackupCalibrationList.ClearSelection();
            displayBackedUpCalibrationsStepViewModel.HubListViewSelectionChanged(e);
        }
        /// <summary>
        /// A null context keeps the previous view model, so the selection handlers never see null
        /// after the first assignment.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if(DataContext != null)
                displayBackedUpCalibrationsStepViewModel = (DisplayBackedUpCalibrationsStepViewModel)DataContext;
        }
    }
}
