using TortaNex.Core.Models;

namespace TortaNex.Core.Interfaces
{
    public interface IFSCoreSettings
    {
        bool DualIon { get; set; }
        string IonDevice { get; set; }
        double PuttingAutoDistance { get; set; }
        PuttingMode PuttingMode { get; set; }
        double CenterlineOffset { get; set; }
        bool Populate();
        bool Populated { get; }
        bool RequireIonArmedLinescan { get; set; }
        bool RequireIonArmedTracks { get; set; }
        bool SaveDspAdvancedLogs { get; set; }

        float LaunchAngleModifier { get; set; }
        
        ShotDetectionType ShotDetectionType { get; }
        int SimID { get; set; }
        SwingDetectionType SwingDetectionType { get; }
        ITrackingConfiguration GetTrackingConfig();
        string TrackingDevice { get; set; }
        /// <summary>
        /// product is an int rather than the Product enum. A Product member converts to its
        /// explicit number, for example SeltaNix gives 3.
        /// </summary>
        SoftwareVersionCheckData GetVersionInfo(int product);
        void SaveToJson();
        bool ValidateIon3MinimumVersion();
    }
}
