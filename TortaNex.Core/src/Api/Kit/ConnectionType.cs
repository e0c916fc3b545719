namespace TortaNex.Core.Api.Kit
{
    /// <summary>
    /// Represents a kit's connection type.
    /// </summary>
    public enum ConnectionType
    {
        /// <summary>
        /// The kit's connection type is unknown.
        /// </summary>
        Unknown,
        /// <summary>
        /// The kit is connected via USB.
        /// </summary>
        Usb,
        /// <summary>
        /// The kit is connected via Wifi.
        /// </summary>
        Wifi
    }
}
