using TortaNex.Core.Models;

namespace TortaNex.Core.Api.GameConfig
{
    /// <summary>
    /// The shot-handler defaults of one game, as GET gameconfig returns them.
    /// </summary>
    public class GameConfigResponseDto
    {
        public GameType GameType { get; set; }
        public float TrackedObjectSizeInInches { get; set; }
        public int ShotDetectionTimeoutInMilliseconds { get; set; }
    }
}
