namespace TortaNex.Core.Api.Kit.Config
{
    /// <summary>
    /// The kit settings that GET kit/configs returns.
    /// </summary>
    public class KitConfigResponseDto
    {
        public Location? Location { get; set; }
        public Club? Club { get; set; }
    }

    /// <summary>
    /// A partial update for PATCH kit/configs: only the values that are set change.
    /// </summary>
    public class KitConfigUpdateRequestDto
    {
        public Location? Location { get; set; }
        public Club? Club { get; set; }
    }
}
