/*
 * Registers FullCalibrationPage with Prism for navigation; initialization adds nothing.
 */
using Torbenia.LineScan.LineView.Modules.FullCalibration;
using Prism.Ioc;
using Prism.Modularity;

namespace Torbenia.LineScan.LineView.Modules
{
    public class FullCalibrationModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // With no name given, navigation requests use the type name as key.
            containerRegistry.RegisterForNavigation<FullCalibrationPage>();
        }
    }
}
