/*
 * Code-behind that keeps a typed reference to its AccuracyEvaluationStepViewModel. It casts
 * DataContext once in the constructor and again when the control has loaded.
 */
using Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels;
using MaterialDesignThemes.Wpf;
using System.Windows;
using System.Windows.Controls;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views
{
    /// <summary>
    /// Interaction logic for AccuracyEvaluationStepView.xaml
    /// </summary>
    public partial class AccuracyEvaluationStepView : UserControl
    {
        AccuracyEvaluationStepViewModel _viewModel;

        public AccuracyEvaluationStepView()
        {
            InitializeComponent();

            _viewModel = (AccuracyEvaluationStepViewModel)DataContext;

            // Reads DataContext again after load, so a context that was assigned after
            // construction replaces the earlier, possibly null, value.
            Loaded += BindViewModel;
        }

        private void BindViewModel(object sender, RoutedEventArgs e)
        {
            _viewModel = (AccuracyEvaluationStepViewModel)DataContext;
        }
    }
}
