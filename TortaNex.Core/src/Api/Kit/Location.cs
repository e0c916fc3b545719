namespace TortaNex.Core.Api.Kit
{
    /// <summary>
    /// The locations available for a tracking setup
    /// </summary>
    public enum Location
    {
        /// <summary>
        /// Net is 0, so an unset Location reads as Net. There is no Unknown member.
        /// </summary>
        Net,
        Screen,
        Simulator,
        OutdoorRange,
        IndoorRange,
        Course
    }
}
