using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TortaNex.Core.Api.Config;
using TortaNex.Core.Api.GameConfig;
using TortaNex.Core.Api.Kit.Config;
using TortaNex.Core.Api.Kit.Device;
using TortaNex.Core.Api.Licensing;

namespace TortaNex.Core.Api.Client
{
    /// <summary>
    /// REST side of the client. Every call comes as a pair, a blocking form and an Async form, and
    /// both return the same DTO. Only the Async form takes a CancellationToken, so once a blocking
    /// call starts it cannot be cancelled. When adding or changing a call, update both forms of the
    /// pair together. GetGameConfig returns a list of configs rather than one config.
    /// </summary>
    public interface IApiRestClient
    {
        /// <summary>
        /// Gets the sim/device configuration
        /// </summary>
        ConfigResponseDto GetSimConfig();
        
        /// <summary>
        /// Gets the sim/device configuration.
        /// </summary>
        Task<ConfigResponseDto> GetSimConfigAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the configuration for the sim kit.
        /// </summary>
        KitConfigResponseDto GetKitConfig();
        
        /// <summary>
        /// Gets the configuration for the sim kit.
        /// </summary>
        Task<KitConfigResponseDto> GetKitConfigAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Updates the configuration for the sim kit.
        /// </summary>
        /// <param name="kitConfigUpdateRequestDto">Configuration properties to update.</param>
        void UpdateKitConfig(KitConfigUpdateRequestDto kitConfigUpdateRequestDto);
        
        /// <summary>
        /// Updates the configuration for the sim kit.
        /// </summary>
        /// <param name="kitConfigUpdateRequestDto">Configuration properties to update.</param>
        Task UpdateKitConfigAsync(KitConfigUpdateRequestDto kitConfigUpdateRequestDto, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the list of devices and accessories.
        /// </summary>
        IList<KitDeviceResponseDto> GetKitDevices();
        
        /// <summary>
        /// Gets the list of devices and accessories.
        /// </summary>
        Task<IList<KitDeviceResponseDto>> GetKitDevicesAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Authenticates a license key.
        /// </summary>
        /// <param name="licenseKey">The license Key.</param>
        GameLicenseAuthResponseDto AuthGameLicense(string licenseKey);

        /// <summary>
        /// Authenticates a license key.
        /// </summary>
        /// <param name="licenseKey">The license Key.</param>
        Task<GameLicenseAuthResponseDto> AuthGameLicenseAsync(string licenseKey, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets a list of licenses installed on this device.
        /// </summary>
        IList<GameLicenseResponseDto> GetGameLicenses();
        
        /// <summary>
        /// Gets a list of licenses installed on this device.
        /// </summary>
        Task<IList<GameLicenseResponseDto>> GetGameLicensesAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets a list of available game configs.
        /// </summary>
        IList<GameConfigResponseDto> GetGameConfig();

        /// <summary>
        /// Gets a list of available game configs.
        /// </summary>
        Task<IList<GameConfigResponseDto>> GetGameConfigAsync(CancellationToken cancellationToken = default);
    }
}
