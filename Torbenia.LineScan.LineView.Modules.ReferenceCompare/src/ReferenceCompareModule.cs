/*
 * A Prism module that adds the reference-compare view to navigation; Prism calls RegisterTypes
 * before OnInitialized, which does nothing here.
 */
using Torbenia.LineScan.LineView.Modules.ReferenceCompare;
using Prism.Ioc;
using Prism.Modularity;

namespace Torbenia.LineScan.LineView.Modules
{
    public class ReferenceCompareModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
            
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // With no name given, the view is registered under its type name, which is the key
            // used to navigate to it.
            containerRegistry.RegisterForNavigation<ReferenceCompareView>();
        }
    }
}
