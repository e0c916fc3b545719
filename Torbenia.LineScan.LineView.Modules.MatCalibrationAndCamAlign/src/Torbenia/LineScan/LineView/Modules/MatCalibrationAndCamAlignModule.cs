/*
 * Registers the module's four calibration views with Prism for navigation, so that regions can
 * navigate to them by name; all of the module's setup happens in RegisterTypes.
 */
using Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels;
using Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace Torbenia.LineScan.LineView.Modules
{
    public class MatCalibrationAndCamAlignModule : IModule
    {
        /// <summary>
        /// Left empty, so the module does nothing further once the container has been built.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<CalibrationRootView>();
            containerRegistry.RegisterForNavigation<MainCalibrationStepperView>();
            containerRegistry.RegisterForNavigation<CalibrationSplashScreen>();
            containerRegistry.RegisterForNavigation<RestoreCalibrationStepperView>();
        }
    }
}
