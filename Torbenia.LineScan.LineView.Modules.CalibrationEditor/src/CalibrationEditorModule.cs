/*
 * Prism module that registers CalibrationEditorPage for region navigation; it does nothing when
 * initialized.
 */
using Prism.Ioc;
using Prism.Modularity;

namespace Torbenia.LineScan.LineView.Modules
{
    public class CalibrationEditorModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<CalibrationEditor.CalibrationEditorPage>();
        }
    }
}
