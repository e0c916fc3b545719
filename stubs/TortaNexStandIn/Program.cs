// Stands in for the local TortaNex ("FS Core") service that TortaNex.Core's ApiRestClient and ApiClient call:
// REST under /api with the values of a JSON file (config, kitConfig, kitDevices, gameConfigs, gameLicenses),
// a licence check that always refuses, and the SignalR hub /core that routes requests, responses and messages.
// Usage: dotnet TortaNexStandIn.dll <port> <values.json>
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json.Linq;

var values = JObject.Parse(File.ReadAllText(args[1]));
var builder = WebApplication.CreateBuilder();
builder.WebHost.UseUrls($"http://127.0.0.1:{args[0]}");
builder.Services.AddSignalR().AddNewtonsoftJsonProtocol();
var app = builder.Build();

IResult Value(string name)
{
    lock (values)
    {
        return Results.Content((values[name] ?? JValue.CreateNull()).ToString(), "application/json");
    }
}

app.MapGet("/api/config", () => Value("config"));
app.MapGet("/api/kit/configs", () => Value("kitConfig"));
app.MapMethods("/api/kit/configs", new[] { "PATCH" }, async (HttpRequest request) =>
{
    var update = JObject.Parse(await new StreamReader(request.Body).ReadToEndAsync());
    lock (values)
    {
        if (values["kitConfig"] is not JObject kitConfig)
        {
            values["kitConfig"] = kitConfig = new JObject();
        }
        // A partial update: only the values that are set change (names matched as the client's Newtonsoft reads them).
        foreach (var property in update.Properties().Where(p => p.Value.Type != JTokenType.Null))
        {
            (kitConfig.GetValue(property.Name, StringComparison.OrdinalIgnoreCase)?.Parent as JProperty)?.Remove();
            kitConfig[property.Name] = property.Value;
        }
    }
    return Results.NoContent();
});
app.MapGet("/api/kit/devices", () => Value("kitDevices"));
app.MapGet("/api/gameconfig", () => Value("gameConfigs"));
app.MapGet("/api/gamelicense", () => Value("gameLicenses"));
// A licence server stand-in: every key is refused.
app.MapGet("/api/gamelicense/auth", (string key) => Results.Json(new { isAuthenticated = false }));
app.MapHub<CoreHub>("/core");
app.Run();

// The hub /core: requests go to the group that serves them with the caller's id, responses go back to that id,
// and the ...Available messages are relayed to the group that listens for them.
class CoreHub : Hub
{
    public Task AddToGroup(string group) => Groups.AddToGroupAsync(Context.ConnectionId, group);
    public Task TrackingCommandRequest(JToken command) => Clients.Group("core").SendAsync(nameof(TrackingCommandRequest), command, Context.ConnectionId);
    public Task TrackingCommandResponse(string requestConnectionId, JToken result) => Clients.Client(requestConnectionId).SendAsync(nameof(TrackingCommandResponse), result);
    public Task UpdateCommandRequest(JToken command) => Clients.Group("updater").SendAsync(nameof(UpdateCommandRequest), command, Context.ConnectionId);
    public Task UpdateCommandResponse(string requestConnectionId, JToken result) => Clients.Client(requestConnectionId).SendAsync(nameof(UpdateCommandResponse), result);
    public Task GetServerStatusRequest() => Clients.Group("core").SendAsync(nameof(GetServerStatusRequest), Context.ConnectionId);
    public Task GetServerStatusResponse(string requestConnectionId, JToken result) => Clients.Client(requestConnectionId).SendAsync(nameof(GetServerStatusResponse), result);
    public Task TrackingEventAvailable(JToken message) => Clients.Group("core").SendAsync(nameof(TrackingEventAvailable), message);
    public Task ShotCompleteMessageAvailable(JToken message) => Clients.Group("core").SendAsync(nameof(ShotCompleteMessageAvailable), message);
    public Task ShotMessageAvailable(JToken message) => Clients.Group("game").SendAsync(nameof(ShotMessageAvailable), message);
    public Task SwingVideoMessageAvailable(JToken message) => Clients.Group("game").SendAsync(nameof(SwingVideoMessageAvailable), message);
    public Task CameraDetectionStatusMessageAvailable(JToken message) => Clients.Group("game").SendAsync(nameof(CameraDetectionStatusMessageAvailable), message);
}
