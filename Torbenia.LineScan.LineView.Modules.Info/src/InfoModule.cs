/*
 * Prism module that makes the info view available for region navigation.
 */
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Modules.Info.Views;
using Prism.Ioc;
using Prism.Modularity;

namespace Torbenia.LineScan.LineView.Modules
{
    public class InfoModule : IModule
    {
        public void OnInitialized( IContainerProvider containerProvider ) 
        {
        }

        public void RegisterTypes( IContainerRegistry containerRegistry )
        {
            // Registers InfoView for navigation under its type name, so regions can navigate to it
            // by that name.
            containerRegistry.RegisterForNavigation<InfoView>();
        }
    }
}
