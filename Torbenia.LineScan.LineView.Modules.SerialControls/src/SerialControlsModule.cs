/*
 * Prism module that registers SerialControlsPage with the container for navigation. Its
 * OnInitialized step has no further work.
 */
using Torbenia.LineScan.LineView.Modules.SerialControls;
using Prism.Ioc;
using Prism.Modularity;

namespace Torbenia.LineScan.LineView.Modules
{
    public class SerialControlsModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            return;
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<SerialControlsPage>();
        }
    }
}
