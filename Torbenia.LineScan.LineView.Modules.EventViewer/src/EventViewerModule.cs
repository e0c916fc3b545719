/*
 * Prism module that registers the event viewer page for region navigation under its type name. It
 * does nothing after initialization.
 */
using Prism.Ioc;
using Prism.Modularity;
using System.Windows;

namespace Torbenia.LineScan.LineView.Modules
{
    public class EventViewerModule : IModule
    {
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterForNavigation<EventViewer.EventViewerPage>();
        }
    }
}
