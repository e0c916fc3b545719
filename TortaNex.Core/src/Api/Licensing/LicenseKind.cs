namespace TortaNex.Core.Api.Licensing
{
    /// <summary>
    /// License kinds for games and configuration
    /// </summary>
    public enum LicenseKind
    {
        /// <summary>
        /// Multisport is 0, so an unset LicenseKind reads as Multisport.
        /// </summary>
        Multisport,
        TortaNex
    }
}
