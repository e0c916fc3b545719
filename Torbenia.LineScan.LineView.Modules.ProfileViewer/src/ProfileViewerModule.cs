/*
 * Prism module that only registers ProfileViewerView for navigation; initialization does nothing.
 */
using Torbenia.LineScan.LineView.Core.Services;
using Torbenia.LineScan.LineView.Modules.ProfileViewer;
using Prism.Ioc;
using Prism.Modularity;

namespace Torbenia.LineScan.LineView.Modules
{
    public class ProfileViewerModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {

        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
           // With no name given, Prism registers the view under its type name "ProfileViewerView".
           containerRegistry.RegisterForNavigation<ProfileViewerView>();
        }
    }
}
