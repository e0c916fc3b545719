/*
 * Code-behind that takes its view model from the DataContext set in XAML. It gives the view model
 * two actions that switch the tab control and forwards the end of a grid cell edit to it.
 */
using System.Windows.Controls;

namespace Torbenia.LineScan.LineView.Modules.CalibrationEditor
{
    public partial class CalibrationEditorPage : UserControl
    {
        private CalibrationEditorPageViewModel _viewModel;

        public CalibrationEditorPage()
        {
            InitializeComponent();
            // Relies on InitializeComponent having set the DataContext; a context of another type
            // makes this cast throw.
            _viewModel = (CalibrationEditorPageViewModel)DataContext;
            _viewModel.ActionSetTabControlToCalibrationComparator = () => tabControl.SelectedItem = tabComparator;
            _viewModel.ActionSetTabControlToSystemCalibration = () => tabControl.SelectedItem = tabSystem;
        }

        private void SystemGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // DataGrid raises CellEditEnding before the edit is committed to the row item, and
            // also when the edit is cancelled.
            _viewModel.UpdatedSystemDataGrid();
        }

        private void PreGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            _viewModel.UpdatedPreDataGrid();
        }
    }
}
