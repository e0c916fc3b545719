/*
 * Registers LogPage with the Prism container for region navigation; OnInitialized is left empty,
 * so registration is the module's only setup step.
 */
using System.Windows.Controls;
using Torbenia.LineScan.LineView.Modules.Log;
using Prism.Ioc;
using Prism.Modularity;

namespace Torbenia.LineScan.LineView.Modules
{
    public class LogModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            ;
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<LogPage>();
        }
    }
}
