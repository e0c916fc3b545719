/*
 * Prism calls RegisterTypes, which registers the low-level calibration page for navigation;
 * OnInitialized does nothing.
 */
using Prism.Ioc;
using Prism.Modularity;

namespace Torbenia.LineScan.LineView.Modules
{
   public class LowLevelCalibrationModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
      
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // With no name given, Prism registers the page under its class name, which navigation
            // requests must use.
            containerRegistry.RegisterForNavigation<LowLevelCalibration.LowLevelCalibrationPage>();
        }
    }
}
