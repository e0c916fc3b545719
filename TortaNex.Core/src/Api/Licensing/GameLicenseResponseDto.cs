namespace TortaNex.Core.Api.Licensing
{
    /// <summary>
    /// One game licence, as GET gamelicense lists it.
    /// </summary>
    public class GameLicenseResponseDto
    {
        public string Key { get; set; }
        public LicenseKind LicenseKind { get; set; }
    }

    /// <summary>
    /// The answer of GET gamelicense/auth.
    /// </summary>
    public class GameLicenseAuthResponseDto
    {
        public bool IsAuthenticated { get; set; }
    }
}
