/*
 * Holds read-write tracking setup values, each with the same name and type as an ISimConfig
 * property; IFSCoreSettings.GetTrackingConfig returns this type.
 */
namespace TortaNex.Core.Interfaces
{
    public interface ITrackingConfiguration
    {
        double FrameSpacing { get; set; }
        double ImageHeight { get; set; }
        double ImageWidth { get; set; }
        bool IonEnabled { get; set; }
        string SimModel { get; set; }
        bool SwingCatalystEnabled { get; set; }
        bool SwingCatalystPromptOnStart { get; set; }
        double TeeToScreen { get; set; }
        double TrackingHeight { get; set; }
        string TrackingVersion { get; set; }
        double TrackingWidth { get; set; }
    }
}
