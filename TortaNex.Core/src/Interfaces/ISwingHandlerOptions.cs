using TortaNex.Core.Models;

namespace TortaNex.Core.Interfaces
{
    /// <summary>
    /// Provides all of the options for a <see cref="ISwingHandler"/>.
    /// </summary>
    public interface ISwingHandlerOptions
    {
        /// <summary>
        /// The amount of time the swing analysis should let pass before analyzing a swing.
        /// </summary>
        int? SwingAnalysisTimeToWaitInMilliseconds { get; set; }
        
        /// <summary>
        /// The device name.
        /// </summary>
        string DeviceName { get; set; }
        
        /// <summary>
        /// The centerline offset.
        /// </summary>
        double? CenterlineOffset { get; set; }
        
        /// <summary>
        /// Putting mode.
        /// </summary>
        PuttingMode? PuttingMode { get; set; }
        /// <summary>
        /// This is a double here and in IFSCoreSettings, but ISwingHandler.SetPuttingMode takes a
        /// float distance, so passing it on needs a narrowing cast.
        /// </summary>
        double? PuttingAutoDistance { get; set; }
        
        /// <summary>
        /// The swing detection type used.
        /// </summary>
        SwingDetectionType SwingDetectionType { get; set; }
        
        /// <summary>
        /// Updates the options for a swing handler with the given ones.
        /// </summary>
        /// <param name="options">Another <see cref="ISwingHandlerOptions"/> from which to load.</param>
        void UpdateFromExisting(ISwingHandlerOptions options);
        /// <summary>
        /// Plain bool with no null state, unlike the nullable options, so false cannot signal
        /// unset.
        /// </summary>
        bool IsHardwareSimulationMode { get; set; }
    }
}
