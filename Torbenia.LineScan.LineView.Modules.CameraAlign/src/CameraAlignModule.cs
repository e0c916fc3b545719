/*
 * Registers CameraAlignPage with Prism so navigation requests can resolve it, by default under its
 * type name.
 */
using Torbenia.LineScan.LineView.Modules.CameraAlign;
using Prism.Ioc;
using Prism.Modularity;

namespace Torbenia.LineScan.LineView.Modules;
public class CameraAlignModule : IModule
{
    /// <summary>
    /// Left empty: this module has no work after its types are registered.
    /// </summary>
    public void OnInitialized(IContainerProvider containerProvider)
    {
    }
    
    public void RegisterTypes(IContainerRegistry containerRegistry)
    {
        containerRegistry.RegisterForNavigation<CameraAlignPage>();
    }
}
