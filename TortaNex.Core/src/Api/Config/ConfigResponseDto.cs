namespace TortaNex.Core.Api.Config
{
    /// <summary>
    /// The simulator configuration that the service returns for GET config.
    /// </summary>
    public class ConfigResponseDto
    {
        public int? SimulatorId { get; set; }
        public double? DistanceFromTeeToScreen { get; set; }
        public double? TrackingWidth { get; set; }
        public double? FrameSpacing { get; set; }
    }
}
