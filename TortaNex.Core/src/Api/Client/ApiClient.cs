/*
 * Gives a game client REST access plus hub commands. One HttpClient, built from the options'
 * ApiUrl, serves every GET and PATCH. Tracking and update commands reach the base class only after
 * AuthenticateAsync has recorded a successful license check. Each async fetch requests a relative
 * resource path, deserializes the body with Newtonsoft.Json on a success status, and otherwise
 * returns null, or an empty list for devices. The synchronous methods run their async counterparts
 * on the thread pool and block for the result, and disposing releases the HttpClient before
 * calling the base class.
 */
using TortaNex.Core.Api.Config;
using TortaNex.Core.Api.Kit.Config;
using TortaNex.Core.Api.Kit.Device;
using TortaNex.Core.Api.Licensing;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Security;
using System.Threading;
using System.Threading.Tasks;
using TortaNex.Core.Api.GameConfig;
using Newtonsoft.Json;
using System.Text;
using TortaNex.Core.Models;
using System.Security.Authentication;

namespace TortaNex.Core.Api.Client;

public class ApiClient : ApiBaseClient, IDisposable, IApiClient
{
    /// <summary>
    /// These paths have no leading slash, so they resolve under the path part of the base address
    /// that BuildHttpClient sets, not at the host root.
    /// </summary>
    const string ConfigResourceName = "config";
    const string KitConfigResourceName = "kit/configs";
    const string KitDeviceResourceName = "kit/devices";
    const string GameConfigResourceName = "gameconfig";
    const string GameLicenseResourceName = "gamelicense";


    readonly ILogger<ApiClient> _logger;
    /// <summary>
    /// Set by the first Dispose(bool) call, so a repeated call does not dispose HttpClient a second
    /// time.
    /// </summary>
    private bool _disposed;

    /// <summary>
    /// Created once in the constructor and reused by every request on this instance; it is never
    /// rebuilt.
    /// </summary>
    private HttpClient HttpClient { get; }
    /// <summary>
    /// Stays false until AuthenticateAsync gets a response whose IsAuthenticated is true. Every
    /// later AuthenticateAsync call overwrites it, so a failed re-check sets it back to false.
    /// </summary>
    public bool Authenticated { get; private set; }

    public ApiClient(ILogger<ApiBaseClient> baseLogger, ILogger<ApiClient> logger, ApiClientOptions options, IHubConnection? hubConnection = null) : base(baseLogger, options, hubConnection)
    {
        _logger = logger;
        // BuildHttpClient reads the options and throws ArgumentNullException when ApiUrl is null,
        // so construction fails instead of producing a client without a base address.
        HttpClient = BuildHttpClient();
    }

    /// <summary>
    /// Reads the monitor's CurrentValue only here. Option changes made later do not reach this
    /// instance, because the HttpClient and its base address are built once.
    /// </summary>
    public ApiClient(ILogger<ApiBaseClient> baseLogger, ILogger<ApiClient> logger, IOptionsMonitor<ApiClientOptions> options, IHubConnection? hubConnection = null) : base(baseLogger, options.CurrentValue, hubConnection)
    {
        _logger = logger;
        HttpClient = BuildHttpClient();
    }

    public async Task<bool> AuthenticateAsync(string secretKey, CancellationToken cancellationToken = default)
    {
        // A non-success status or a JSON null body gives a null response, which the next line
        // turns into false. If the request throws, the assignment never runs and Authenticated
        // keeps its previous value.
        var response = await AuthGameLicenseAsync(secretKey, cancellationToken);
        Authenticated = response?.IsAuthenticated ?? false;
        return Authenticated;
    }

    public override Task<TrackingCommandResult?> SendTrackingCommand(TrackingCommandRequestParams command)
    {
        // The method is not async, so this exception is thrown at the call itself, before any task
        // exists, rather than when the returned task is awaited.
        if (!Authenticated)
        {
            throw new AuthenticationException("Client is not authenticated");
        }

        return base.SendTrackingCommand(command);
    }

    public override Task<UpdateCommandResult?> SendUpdateCommand(UpdateCommand command)
    {
        // Same gate as SendTrackingCommand: AuthenticateAsync must have succeeded first.
        if (!Authenticated)
        {
            throw new AuthenticationException("Client is not authenticated");
        }

        return base.SendUpdateCommand(command);
    }

    public ConfigResponseDto? GetSimConfig()
    {
        // Task.Run moves the await onto the thread pool, so the async call does not try to resume
        // on a caller's synchronization context that GetResult is blocking.
        // GetAwaiter().GetResult() rethrows the original exception, not an AggregateException.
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

        if (response.IsSuccessStatusCode)
        {
            // A body of JSON null also deserializes to null, so a null result means either a
            // failed status or an empty payload.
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
        // Starts as an empty, fixed-size array, so callers never get null. The result is this
        // read-only array after a failure or a null body, and a List after success, so adding
        // items to the result only works after success.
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
        // TypeNameHandling.None keeps Newtonsoft from writing $type metadata, so the body holds
        // only the DTO's own properties as plain JSON.
        var setting = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.None
        };

        // Sends a PATCH to the same kit/configs path that GetKitConfigAsync reads, with the DTO
        // serialized as UTF-8 JSON.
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
        // The key is escaped so spaces or '&' cannot break the query; for example "a b&c" is sent
        // as key=a%20b%26c, and a null key is sent as an empty key=.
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

    protected override void Dispose(bool disposing)
    {
        // Only the first call releases resources; later calls skip straight to base.Dispose.
        if (!_disposed)
        {
            // Only the explicit dispose path, with disposing true, touches the managed HttpClient;
            // a call with false leaves it alone.
            if (disposing)
            {
                HttpClient.Dispose();
            }

            _disposed = true;
        }

        // Runs on every call, including repeated ones after this instance is already marked
        // disposed.
        base.Dispose(disposing);
    }

    private HttpClient BuildHttpClient()
    {
        // Checked before the handler is created, because every relative resource path depends on
        // ApiUrl as the base address.
        if (_options.ApiUrl == null)
        {
            throw new ArgumentNullException($"{nameof(_options.ApiUrl)} cannot be null");
        }

        //From the Docs - should be single instance and reused across multiple HTTP Requests
        //https://docs.microsoft.com/en-us/dotnet/architecture/microservices/implement-resilient-applications/use-httpclientfactory-to-implement-resilient-http-requests        
        var client = new HttpClient(new HttpClientHandler
        {
            ServerCertificateCustomValidationCallback = (message, _, _, errors) => errors == SslPolicyErrors.None || message.RequestUri?.IsLoopback == true
        });

        var apiUrl = _options.ApiUrl.EndsWith("/") ? _options.ApiUrl : $"{_options.ApiUrl}/";

        client.BaseAddress = new Uri(apiUrl);

        return client;
    }
}
