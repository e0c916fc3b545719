using TortaNex.Core.Api.Config;
using System.Collections.Generic;

namespace TortaNex.Core.Models
{
    /// <summary>
    /// Nullable flags let "not reported" differ from false.
    /// </summary>
    public class GetServerStatusResult
    {
        /// <summary>
        /// General server connection status. True if connected, false if not
        /// </summary>
        public bool? ServerConnected { get; set; }

        /// <summary>
        /// Indicates whether the tracking system has been initialized
        /// </summary>
        public bool? TrackingSystemInitialized { get; set; }

        /// <summary>
        /// Details about the state of all of the tracking system components. Value should only be null if basic info is present
        /// </summary>
        public TrackingSystemState TrackingSystemState { get; set; } = new TrackingSystemState();

        /// <summary>
        /// Connection statuses of tracking system components. Value should only be null if basic info is present
        /// </summary>
        public List<TrackingSystemComponent> TrackingSystemComponents { get; set; } = new List<TrackingSystemComponent>();

        /// <summary>
        /// Nested objects start empty rather than null, so readers can dereference them on a fresh
        /// result.
        /// </summary>
        public ConfigResponseDto ConfigResponseDto { get; set; } = new ConfigResponseDto();

        /// <summary>
        /// Enums left unset hold their zero value.
        /// </summary>
        public SwingDetectionType SwingDetectionType { get; set; }

        public ShotDetectionType ShotDetectionType { get; set; }
    }
}
