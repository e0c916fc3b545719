namespace TortaNex.Core.Models
{
    /// <summary>
    /// Represents the putting modes on the ion
    /// </summary>
    public enum PuttingMode
    {
        /// <summary>
        /// All is 0, so an unset putting mode means All, not Off.
        /// </summary>
        All,
        Short,
        Off
    }
}
