/*
 * Lists golf clubs with implicit values in declaration order from Unknown = 0, so a member's
 * number is its position: Driver is 1 and Putter is 18.
 */
namespace TortaNex.Core.Api.Kit
{
    /// <summary>
    /// The different types of playing clubs
    /// </summary>
    public enum Club
    {
        Unknown,
        Driver,
        Wood2,
        Wood3,
        Wood4,
        Wood5,
        Iron1,
        Iron2,
        Iron3,
        Iron4,
        Iron5,
        Iron6,
        Iron7,
        Iron8,
        Iron9,
        PitchingWedge,
        SandWedge,
        LobWedge,
        Putter,
        Hybrid,
        Hybrid1,
        Hybrid2,
        Hybrid3,
        Hybrid4,
        Hybrid5,
        Hybrid6,
        Hybrid7,
        Hybrid8,
        Hybrid9,
        /// <summary>
        /// Wood6 follows Hybrid9, so it is 29, not 6; adding a member above here renumbers every
        /// later one.
        /// </summary>
        Wood6,
        Wood7,
        Wood8,
        Wood9,
        ApproachWedge,
        GapWedge,
        /// <summary>
        /// Wedge46 is 35: the number in the name is not the value.
        /// </summary>
        Wedge46,
        Wedge48,
        Wedge50,
        Wedge52,
        Wedge54,
        Wedge56,
        Wedge58,
        Wedge60,
        Wedge62,
        Wedge64,
    }
}
