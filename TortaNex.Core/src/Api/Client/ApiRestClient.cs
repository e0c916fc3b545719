/*
 * Calls the same REST endpoints as ApiClient, but holds no hub connection and no authentication
 * state. One HttpClient, built in the constructor from ApiUrl, serves every request. Each async
 * fetch sends a GET to a relative resource path, deserializes a successful body with
 * Newtonsoft.Json, and returns null otherwise; the device list is the exception and falls back to
 * an empty array. The synchronous methods run the async versions on the thread pool and block for
 * the result, and UpdateKitConfigAsync sends the kit configuration as a PATCH.
 */
using TortaNex.Core.Api.Config;
using TortaNex.Core.Api.GameConfig;
using TortaNex.Core.Api.Kit.Config;
using TortaNex.Core.Api.Kit.Device;
using TortaNex.Core.Api.Licensing;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace TortaNex.Core.Api.Client;

public class ApiRestClient : IApiRestClient
{
    /// <summary>
    /// Kept so that BuildHttpClient, called from the constructor, can read ApiUrl.
    /// </summary>
    private readonly ApiClientOptions _options;
    /// <summary>
    /// The paths are relative with no leading slash, so each is appended to the base address path
    /// rather than to the host root.
    /// </summary>
    const string ConfigResourceName = "config";
    const string KitConfigResourceName = "kit/configs";
    const string KitDeviceResourceName = "kit/devices";
    const string GameConfigResourceName = "gameconfig";
    const string GameLicenseResourceName = "gamelicense";

    /// <summary>
    /// One instance per client, shared by all requests and built only in the constructor.
    /// </summary>
    private HttpClient HttpClient { get; }


    /// <summary>
    /// Takes the monitor's CurrentValue once; options that change later do not affect an already
    /// built client.
    /// </summary>
    public ApiRestClient(IOptionsMonitor<ApiClientOptions> options) : this(options.CurrentValue)
    {

    }

    public ApiRestClient(ApiClientOptions options)
    {
        // Must be assigned before BuildHttpClient runs, because that method reads ApiUrl from this
        // field.
        _options = options;

        HttpClient = BuildHttpClient();
    }

    public ConfigResponseDto? GetSimConfig()
    {
        // Task.Run keeps the awaited call off the caller's synchronization context while GetResult
        // blocks it, and GetResult rethrows the original exception rather than wrapping it.
        return Task.Run(async () => await GetSimConfigAsync()).GetAwaiter().GetResult();
    }

    public KitConfigResponseDto? GetKitConfig()
    {
        return Task.Run(async () => await GetKitConfigAsync()).GetAwaiter().GetResult();
    }

    public async Task<KitConfigResponseDto?> GetKitConfigAsync(CancellationToken cancellationToken = default)
    {
        var response = await HttpClient.GetAsync(KitConfigResourceName, cancellationToken);
        KitConfigResponseDto? kitConfigResponseDto = null;

        // Any non-success status returns null without throwing; a JSON null body also yields null.
        if (response.IsSuccessStatusCode)
        {
            kitConfigResponseDto = JsonConvert.DeserializeObject<KitConfigResponseDto>(await response.Content.ReadAsStringAsync());
        }

        return kitConfigResponseDto;
    }

    public IList<KitDeviceResponseDto> GetKitDevices()
    {
        return Task.Run(async () => await GetKitDevicesAsync()).GetAwaiter().GetResult();
    }

    public async Task<IList<KitDeviceResponseDto>> GetKitDevicesAsync(CancellationToken cancellationToken = default)
    {
        var response = await HttpClient.GetAsync(KitDeviceResourceName, cancellationToken);
        // Callers never receive null: a failure or a null body returns this empty read-only array,
        // and only a successful call returns a List that can be added to.
        IList<KitDeviceResponseDto> result = Array.Empty<KitDeviceResponseDto>();

        if (response.IsSuccessStatusCode)
        {
            var kitDeviceResponseDtos = JsonConvert.DeserializeObject<List<KitDeviceResponseDto>>(await response.Content.ReadAsStringAsync());

            if (kitDeviceResponseDtos != null)
            {
                result = kitDeviceResponseDtos;
            }
        }

        return result;
    }

    public void UpdateKitConfig(KitConfigUpdateRequestDto kitConfigUpdateRequestDto)
    {
        Task.Run(async () => await UpdateKitConfigAsync(kitConfigUpdateRequestDto)).GetAwaiter().GetResult();
    }

    public async Task UpdateKitConfigAsync(KitConfigUpdateRequestDto kitConfigUpdateRequestDto, CancellationToken cancellationToken = default)
    {
        // With TypeNameHandling.None no $type properties are emitted, so the server receives plain
        // JSON of the DTO.
        var setting = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.None
        };

        // The PATCH targets the same kit/configs path that GetKitConfigAsync reads.
        var message = new HttpRequestMessage(new HttpMethod("PATCH"), KitConfigResourceName)
        {
            Content = new StringContent(JsonConvert.SerializeObject(kitConfigUpdateRequestDto, setting), Encoding.UTF8, "application/json")
        };

        await HttpClient.SendAsync(message, cancellationToken);
    }

    public async Task<ConfigResponseDto?> GetSimConfigAsync(CancellationToken cancellationToken = default)
    {
        var response = await HttpClient.GetAsync(ConfigResourceName, cancellationToken);
        ConfigResponseDto? configResponseDto = null;

        if (response.IsSuccessStatusCode)
        {
            configResponseDto = JsonConvert.DeserializeObject<ConfigResponseDto>(await response.Content.ReadAsStringAsync());
        }

        return configResponseDto;
    }

    public IList<GameConfigResponseDto>? GetGameConfig()
    {
        return Task.Run(async () => await GetGameConfigAsync()).GetAwaiter().GetResult();
    }

    public async Task<IList<GameConfigResponseDto>?> GetGameConfigAsync(CancellationToken cancellationToken = default)
    {
        var response = await HttpClient.GetAsync(GameConfigResourceName, cancellationToken);
        IList<GameConfigResponseDto>? kitGameConfigResponseDtos = null;

        if (response.IsSuccessStatusCode)
        {
            kitGameConfigResponseDtos = JsonConvert.DeserializeObject<List<GameConfigResponseDto>>(await response.Content.ReadAsStringAsync());
        }

        return kitGameConfigResponseDtos;
    }

    public GameLicenseAuthResponseDto? AuthGameLicense(string licenseKey)
    {
        return Task.Run(async () => await AuthGameLicenseAsync(licenseKey)).GetAwaiter().GetResult();
    }

    public async Task<GameLicenseAuthResponseDto?> AuthGameLicenseAsync(string licenseKey, CancellationToken cancellationToken = default)
    {
        // Escaping keeps characters such as '&' or spaces from breaking the query; for example "a
        // b" is sent as key=a%20b, and a null key is sent as an empty key=.
        var response = await HttpClient.GetAsync($"gamelicense/auth?key={Uri.EscapeDataString(licenseKey ?? string.Empty)}", cancellationToken);
        GameLicenseAuthResponseDto? kitGameLicenseResponseDto = null;

        if (response.IsSuccessStatusCode)
        {
            kitGameLicenseResponseDto = JsonConvert.DeserializeObject<GameLicenseAuthResponseDto>(await response.Content.ReadAsStringAsync());
        }

        return kitGameLicenseResponseDto;
    }

    public IList<GameLicenseResponseDto>? GetGameLicenses()
    {
        return Task.Run(async () => await GetGameLicensesAsync()).GetAwaiter().GetResult();
    }

    public async Task<IList<GameLicenseResponseDto>?> GetGameLicensesAsync(CancellationToken cancellationToken = default)
    {
        var response = await HttpClient.GetAsync(GameLicenseResourceName, cancellationToken);
        IList<GameLicenseResponseDto>? kitGameLicenseResponseDtos = null;

        if (response.IsSuccessStatusCode)
        {
            kitGameLicenseResponseDtos = JsonConvert.DeserializeObject<List<GameLicenseResponseDto>>(await response.Content.ReadAsStringAsync());
        }

        return kitGameLicenseResponseDtos;
    }

    private HttpClient BuildHttpClient()
    {
        // Checked first, because every request resolves its relative path against ApiUrl.
        if (_options.ApiUrl == null)
        {
            throw new ArgumentNullException($"{nameof(_options.ApiUrl)} cannot be null");
        }

        //From the Docs - should be single instance and reused across multiple HTTP Requests
        //https://docs.microsoft.com/en-us/dotnet/architecture/microservices/implement-resilient-applications/use-httpclientfactory-to-implement-resilient-http-requests

        ServicePointManager.ServerCertificateValidationCallback += (sender, _, _, errors) => errors == SslPolicyErrors.None || (sender as HttpWebRequest)?.RequestUri?.IsLoopback == true;

        var client = new HttpClient(new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (message, _, _, errors) => errors == SslPolicyErrors.None || message.RequestUri?.IsLoopback == true
        });

        var apiUrl = _options.ApiUrl.EndsWith("/") ? _options.ApiUrl : $"{_options.ApiUrl}/";

        client.BaseAddress = new Uri(apiUrl);

        return client;
    }
}
