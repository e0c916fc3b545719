using TortaNex.Core.Models;
using Microsoft.AspNetCore.Http.Connections;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Polly;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Reactive;
using System.Reactive.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace TortaNex.Core.Api.Client
{
    /// <summary>
    ///     A <see cref="SignalR"/> client to the <see cref="Api"/>
    ///     API.
    /// </summary>
    public class ApiBaseClient<T> : IDisposable, IApiHubClient
    {
        private const int CommandTimeoutInSeconds = 15;

        private const int GetServerStatusTimeoutInSeconds = 3;

        protected readonly IHubConnection _connection;

        protected readonly List<string> _groups;

        protected readonly ILogger<T> _logger;

        protected readonly ApiClientOptions _options;

        #region Client-To-Api Events

        public event EventHandler<TrackingCommandRequestEventArgs> TrackingCommandRequestReceived;

        public event EventHandler<TrackingCommandResponseEventArgs> TrackingCommandResponseReceived;

        public event EventHandler<UpdateCommandRequestEventArgs> UpdateCommandRequestReceived;

        public event EventHandler<UpdateCommandResponseEventArgs> UpdateCommandResponseReceived;

        public event EventHandler<ShotMessageReceivedEventArgs> ShotMessageReceived;

        public event EventHandler<TrackingEventReceivedEventArgs> TrackingEventReceived;

        public event EventHandler<GetServerStatusRequestEventArgs> GetServerStatusRequestReceived;

        public event EventHandler<GetServerStatusResponseEventArgs> GetServerStatusResponseReceived;

        #endregion Client-To-Api Events

        /// <summary>
        /// Constructs an API client.
        /// </summary>
        /// <param name="logger">Used for logging all <see cref="ApiClient{T}"/> activity.</param>
        /// <param name="options">Configuration options for the client client.</param>
        /// <param name="hubConnection">Represents a connection to the <see cref="TortaNex.Api"/>.</param>
        public ApiBaseClient(ILogger<T> logger, ApiClientOptions options, IHubConnection hubConnection = null)
        {
            _logger = logger;
            _options = options;
            _connection = hubConnection ?? BuildConnection();
            _groups = GenerateClientBindings();

            _connection.Closed += ConnectionClosed;
            _connection.Reconnected += ConnectionReconnected;
            _connection.Reconnecting += ConnectionReconnecting;

            // No need to await this connection - it will run infinitely until connected
            _ = Task.Run(async () => await ConnectAsync()).ConfigureAwait(false);
        }

        /// <param name="logger">Used for logging all <see cref="ApiClient{T}"/> activity.</param>
        /// <param name="options">Configuration options for the client.</param>
        /// <inheritdoc cref="ApiBaseClient{T}.ApiBaseClient(ILogger{T}, ApiClientOptions, IHubConnection)"/>
        public ApiBaseClient(ILogger<T> logger, IOptionsMonitor<ApiClientOptions> options)
            : this(logger, options.CurrentValue)
        {
        }

        /// <summary>
        ///     Sends an update command through the <see cref="Api"/>
        ///     to the available Path Updater client(s), and returns 
        ///     a <see cref="UpdateCommandResult"/> as response.
        /// </summary>
        /// <param name="command">The update command to be sent to the Path Updater</param>
        /// <returns>A <see cref="UpdateCommandResult"/></returns>
        [SuppressMessage("Style", "IDE0071:Simplify interpolation", Justification = "Expression should include a space between keyword and (), following C# style conventions")]
        public async Task<UpdateCommandResult> SendUpdateCommand(UpdateCommand command)
        {
            // The subscription is made before the request is sent so a response that arrives
            // quickly is not missed; Take(1) means the first UpdateCommandResponse from any sender
            // completes the wait, so two overlapping calls can each take the other's response.
            var response = Observable.FromEventPattern<UpdateCommandResponseEventArgs>(this, nameof(UpdateCommandResponseReceived)).Take(1);

            // EnsureConnected may yield null; then nothing is sent and the method simply waits out
            // the full 15 second timeout and returns null.
            await _connection.EnsureConnected().ContinueWith(t =>
            {
                if (t.Result != null)
                {
                    // The invocation is not awaited, so a send failure is not seen here and
                    // surfaces only as a timeout.
                    _ = t.Result.InvokeAsync("UpdateCommandRequest", command)
                        .ConfigureAwait(false);
                }
            });

            // Timeout listener
            var timeout = Observable.Timer(TimeSpan.FromSeconds(CommandTimeoutInSeconds)).Select(_ => default(EventPattern<UpdateCommandResponseEventArgs>));

            // Wait for either the interception of a response, or the timeout
            var result = await response.Amb(timeout);

            // The timer branch yields default(EventPattern), so a null result means the 15 second
            // timer won the Amb race.
            if (result is not null)
            {
                _logger.LogDebug("{ResponseName} was received before timing out", nameof(UpdateCommandResponse));
            }
            else
            {
                _logger.LogWarning("{ResponseName} was not received within the timeout window ({ResponseTimeoutInSeconds}s)", nameof(UpdateCommandResponse), CommandTimeoutInSeconds);
            }

            // Null is returned both on timeout and when the response carried no result, so callers
            // cannot tell the two apart.
            return result?.EventArgs?.UpdateCommandResult;
        }

        /// <summary>
        ///     Sends an update command response through the <see cref="Api"/>
        ///     back to the <see cref="Core.Api.Client.FsosHubClient"/>.
        /// </summary>
        /// <param name="requestConnectionId">The optional connection id to send the response to.</param>
        /// <param name="result">The <see cref="UpdateCommandResult"/></param>
        /// <returns><see cref="Task"/></returns>
        public async Task SendUpdateCommandResponse(string requestConnectionId, UpdateCommandResult result)
        {
            _logger.LogTrace("{MethodName} called ({RequestConnectionId}): {@Result}", nameof(SendUpdateCommandResponse), requestConnectionId, result);
            try
            {
                // Only failures of EnsureConnected itself reach the catch below; the InvokeAsync
                // call is discarded, so its faults are never logged here.
                await _connection.EnsureConnected().ContinueWith(t =>
                {
                    if (t.Result != null)
                    {
                        _ = t.Result.InvokeAsync("UpdateCommandResponse", requestConnectionId, result)
                            .ConfigureAwait(false);
                    }
                });
            }
            catch (Exception e)
            {
                _logger.LogError("A(n) {ExceptionType} was caught while sending an update command response. Details: {@Exception}", e.GetType(), e);
            }
        }

        /// <summary>
        ///     Sends a tracking command through the <see cref="Api"/>
        ///     to the available HSINC client(s), and returns 
        ///     a <see cref="TrackingCommandResult"/> as response.
        /// </summary>
        /// <param name="command">The tracking command to be sent to the Hsinc</param>
        /// <returns>A <see cref="TrackingCommandResult"/></returns>
        [SuppressMessage("Style", "IDE0071:Simplify interpolation", Justification = "Expression should include a space between keyword and (), following C# style conventions")]
        public async Task<TrackingCommandResult> SendTrackingCommand(TrackingCommandRequestParams command)
        {
            // Subscribed before sending for the same reason as in SendUpdateCommand; the first
            // TrackingCommandResponse from any source ends the wait.
            var response = Observable.FromEventPattern<TrackingCommandResponseEventArgs>(this, nameof(TrackingCommandResponseReceived)).Take(1);

            // When no connection is available the request is skipped and the call returns null
            // after the 15 second timeout.
            await _connection.EnsureConnected().ContinueWith(t =>
            {
                if (t.Result != null)
                {
                    _ = t.Result.InvokeAsync("TrackingCommandRequest", command)
                        .ConfigureAwait(false);
                }
            });

            // Timeout listener
            var timeout = Observable.Timer(TimeSpan.FromSeconds(CommandTimeoutInSeconds)).Select(_ => default(EventPattern<TrackingCommandResponseEventArgs>));

            // Wait for either the interception of a response, or the timeout
            var result = await response.Amb(timeout);

            if (result is not null)
            {
                _logger.LogDebug("{ResponseName} was received before timing out", nameof(TrackingCommandResponse));
            }
            else
            {
                _logger.LogWarning("{ResponseName} was not received within the timeout window ({ResponseTimeoutInSeconds}s)", nameof(TrackingCommandResponse), CommandTimeoutInSeconds);
            }

            // Null means either no response within the timeout or a response without a
            // TrackingCommandResult.
            return result?.EventArgs?.TrackingCommandResult;
        }

        /// <summary>
        ///     Sends a tracking event through the <see cref="Api"/>
        ///     to the available Path Updater client(s).
        /// </summary>
        /// <param name="trackingEvent">The <see cref="TrackingEvent"/></param>
        /// <returns><see cref="Task"/></returns>
        public async Task SendTrackingEvent(TrackingEvent trackingEvent)
        {
            // Fire-and-forget: nothing is sent when there is no connection, and send failures are
            // not reported to the caller.
            await _connection.EnsureConnected().ContinueWith(t =>
            {
                if (t.Result != null)
                {
                    _ = t.Result.InvokeAsync("TrackingEventAvailable", trackingEvent)
                        .ConfigureAwait(false);
                }
            });
        }

        /// <summary>
        ///     Sends a tracking command response through the <see cref="Api"/>
        ///     back to the <see cref="Core.Api.Client.FsosHubClient"/>.
        /// </summary>
        /// <param name="requestConnectionId">The optional connection id to send the response to.</param>
        /// <param name="result">The <see cref="TrackingCommandResult"/></param>
        /// <returns><see cref="Task"/></returns>
        public async Task SendTrackingCommandResponse(string requestConnectionId, TrackingCommandResult result)
        {
            _logger.LogTrace("{MethodName} called ({RequestConnectionId}): {@Result}", nameof(SendTrackingCommandResponse), requestConnectionId, result);
            try
            {
                await _connection.EnsureConnected().ContinueWith(t =>
                {
                    if (t.Result != null)
                    {
                        _ = t.Result.InvokeAsync("TrackingCommandResponse", requestConnectionId, result)
                            .ConfigureAwait(false);
                    }
                });
            }
            catch (Exception e)
            {
                _logger.LogError("A(n) {ExceptionType} was caught while sending a tracking command response. Details: {@Exception}", e.GetType(), e);
            }
        }

        /// <summary>
        ///     Sends a get server status request through the <see cref="Api"/>
        ///     to the <see cref="FsosHubClient"/>.
        /// </summary>
        /// <returns><see cref="Task"/></returns>
        [SuppressMessage("Style", "IDE0071:Simplify interpolation", Justification = "Expression should include a space between keyword and (), following C# style conventions")]
        public async Task<GetServerStatusResult> GetServerStatus()
        {
            // Listener is attached before the request goes out so a fast reply is still caught;
            // any GetServerStatusResponse event completes it.
            var response = Observable.FromEventPattern<GetServerStatusResponseEventArgs>(this, nameof(GetServerStatusResponseReceived)).Take(1);

            await _connection.EnsureConnected().ContinueWith(t =>
            {
                if (t.Result != null)
                {
                    _ = t.Result.InvokeAsync("GetServerStatusRequest")
                        .ConfigureAwait(false);
                }
            });

            // Timeout listener
            var timeout = Observable.Timer(TimeSpan.FromSeconds(GetServerStatusTimeoutInSeconds)).Select(_ => default(EventPattern<GetServerStatusResponseEventArgs>));

            // Wait for either the interception of a response, or the timeout
            var result = await response.Amb(timeout);

            // Only the timeout is logged here; a received response is not logged at debug level as
            // the command methods do.
            if (result is null)
                _logger.LogWarning("{ResponseName} was not received within the timeout window ({GetServerStatusTimeoutInSeconds}s)", nameof(GetServerStatusResponse), GetServerStatusTimeoutInSeconds);

            return result?.EventArgs?.GetServerStatusResult;
        }

        /// <summary>
        ///     Sends a get server status response through the <see cref="Api"/>
        ///     to the <see cref="FsosHubClient"/>.
        /// </summary>
        /// <param name="requestConnectionId">The optional connection id to send the response to.</param>
        /// <param name="result">The <see cref="GetServerStatusResult"/></param>
        /// <returns><see cref="Task"/></returns>
        [SuppressMessage("Style", "IDE0071:Simplify interpolation", Justification = "Expression should include a space between keyword and (), following C# style conventions")]
        public async Task SendGetServerStatusResponse(string requestConnectionId, GetServerStatusResult result)
        {
            // Unlike the other response senders, requestConnectionId is not included in this trace
            // entry.
            _logger.LogTrace("{MethodName} called: {@Result}", nameof(SendGetServerStatusResponse), result);
            try
            {
                await _connection.EnsureConnected().ContinueWith(t =>
                {
                    if (t.Result != null)
                    {
                        _ = t.Result.InvokeAsync("GetServerStatusResponse", requestConnectionId, result)
                            .ConfigureAwait(false);
                    }
                });
            }
            catch (Exception e)
            {
                _logger.LogError("A(n) {ExceptionType} was caught while sending a get server status response. Details: {@Exception}", e.GetType(), e);
            }
        }

        #region Hub Methods

        /// <summary>
        /// Hub callback registered by BindCoreRequests; it only raises the event, so any reply must
        /// be sent by a subscriber through SendTrackingCommandResponse using requestConnectionId.
        /// </summary>
        public Task TrackingCommandRequest(TrackingCommandRequestParams command, string requestConnectionId)
        {
            _logger.LogTrace("{MethodName} event was received: ({TrackingCommand}, {RequestConnectionId})", nameof(TrackingCommandRequest), command, requestConnectionId);
            OnTrackingCommandRequestReceived(new TrackingCommandRequestEventArgs(command, requestConnectionId));
            return Task.CompletedTask;
        }

        public Task TrackingCommandResponse(TrackingCommandResult result)
        {
            _logger.LogTrace("{MethodName} event was received: {@TrackingCommandResult}", nameof(TrackingCommandResponse), result);
            // The hub delivers no connection id with a response, so the second argument is left at
            // its default.
            OnTrackingCommandResponseReceived(new TrackingCommandResponseEventArgs(result, default));
            return Task.CompletedTask;
        }

        public Task UpdateCommandRequest(UpdateCommand command, string requestConnectionId)
        {
            _logger.LogTrace("{MethodName} event was received: {UpdateCommand}", nameof(UpdateCommandRequest), command);
            OnUpdateCommandRequestReceived(new UpdateCommandRequestEventArgs(command, requestConnectionId));
            return Task.CompletedTask;
        }

        public Task UpdateCommandResponse(UpdateCommandResult result)
        {
            _logger.LogTrace("{MethodName} event was received: {@UpdateCommandResult}", nameof(UpdateCommandResponse), result);
            // As with tracking responses, no connection id is available, so default is passed.
            OnUpdateCommandResponseReceived(new UpdateCommandResponseEventArgs(result, default));
            return Task.CompletedTask;
        }

        public Task ShotMessageAvailable(ShotMessage message)
        {
            _logger.LogTrace("{MethodName} event was received: {@ShotMessage}", nameof(ShotMessageAvailable), message);
            OnShotMessageReceived(new ShotMessageReceivedEventArgs(message));
            return Task.CompletedTask;
        }

        public Task TrackingEventAvailable(TrackingEvent trackingEvent)
        {
            _logger.LogTrace("{MethodName} event was received: {@TrackingEvent}", nameof(TrackingEventAvailable), trackingEvent);
            OnTrackingEventReceived(new TrackingEventReceivedEventArgs(trackingEvent));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Registered for every client type; the message is only logged and raises no event.
        /// </summary>
        public Task GroupMessage(string message)
        {
            _logger.LogTrace("A group message was received: {GroupMessage}", message);
            return Task.CompletedTask;
        }

        public Task GetServerStatusRequest(string requestConnectionId)
        {
            _logger.LogTrace("A request to get the Server status has been sent");
            OnGetServerStatusRequestReceived(new GetServerStatusRequestEventArgs(requestConnectionId));
            return Task.CompletedTask;
        }

        public Task GetServerStatusResponse(GetServerStatusResult result)
        {
            _logger.LogTrace("A response to get the Server Status has been sent");
            OnGetServerStatusResponseReceived(new GetServerStatusResponseEventArgs(result));
            return Task.CompletedTask;
        }
        #endregion Hub Methods

        #region Event Handlers

        private void OnTrackingCommandRequestReceived(TrackingCommandRequestEventArgs args)
        {
            // Handlers run synchronously on the receiving thread, so a slow subscriber delays the
            // hub callback; the ?. skips the call when nobody is subscribed.
            TrackingCommandRequestReceived?.Invoke(this, args);
        }

        private void OnTrackingCommandResponseReceived(TrackingCommandResponseEventArgs args)
        {
            TrackingCommandResponseReceived?.Invoke(this, args);
        }

        private void OnUpdateCommandRequestReceived(UpdateCommandRequestEventArgs args)
        {
            UpdateCommandRequestReceived?.Invoke(this, args);
        }

        private void OnUpdateCommandResponseReceived(UpdateCommandResponseEventArgs args)
        {
            UpdateCommandResponseReceived?.Invoke(this, args);
        }

        private void OnShotMessageReceived(ShotMessageReceivedEventArgs args)
        {
            ShotMessageReceived?.Invoke(this, args);
        }

        private void OnTrackingEventReceived(TrackingEventReceivedEventArgs args)
        {
            TrackingEventReceived?.Invoke(this, args);
        }

        private void OnGetServerStatusRequestReceived(GetServerStatusRequestEventArgs args)
        {
            GetServerStatusRequestReceived?.Invoke(this, args);
        }

        private void OnGetServerStatusResponseReceived(GetServerStatusResponseEventArgs args)
        {
            GetServerStatusResponseReceived?.Invoke(this, args);
        }

        #endregion Event Handlers

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// This is async void, so Dispose returns before DisposeAsync finishes and any exception it
        /// throws is not observed by the caller.
        /// </summary>
        public virtual async void Dispose(bool disposing)
        {
            // Handlers are detached first so the closing of the connection during disposal does
            // not start ConnectionClosed and its reconnect loop.
            if (disposing)
            {
                // Clean up handlers
                _connection.Closed -= ConnectionClosed;
                _connection.Reconnected -= ConnectionReconnected;
                _connection.Reconnecting -= ConnectionReconnecting;

                await _connection.DisposeAsync()
                    .ConfigureAwait(false);
            }
        }

        /// <summary>
        ///     Builds, configures, and returns the connection
        ///     to the <see cref="Api"/>.
        /// </summary>
        /// <returns><see cref="IHubConnection"/></returns>
        private IHubConnection BuildConnection()
        {
            var connection = new HubConnectionBuilder()
                .WithUrl(_options.Url, options =>
                {
                    // The handler factory lets the certificate check be set on the underlying
                    // HttpClientHandler; the callback accepts a certificate only when there are no
                    // SSL policy errors.
                    options.HttpMessageHandlerFactory = message =>
                    {
                        if (message is HttpClientHandler clientHandler)
                        {
                            clientHandler.ServerCertificateCustomValidationCallback +=
                                (sender, certificate, chain, sslPolicyErrors) => { return sslPolicyErrors == SslPolicyErrors.None; };
                        }
                        return message;
                    };
                })
                .AddNewtonsoftJsonProtocol()
                .WithAutomaticReconnect()
                .Build();

            return new HubConnection(connection);
        }

        /// <summary>
        ///     Based on the specified <see cref="ApiClientOptions.ClientType"/>
        ///     determines which, if any, group messages should be joined in the
        ///     constructor, as well as which client-to-core/core-to-client methods
        ///     should be registered.
        /// </summary>
        /// <returns><see cref="List{T}"/> A list of group names the client should join</returns>
        [SuppressMessage("Style", "IDE0066:Convert switch statement to expression", Justification = "XML Code Comments exception")]
        private List<string> GenerateClientBindings()
        {
            // A HashSet is used because several bind helpers add the same group, such as "core" or
            // "updater", which must be joined only once.
            var groupsToJoin = new HashSet<string>();

            // Each helper both records a group and registers the matching hub methods, so the
            // switch below decides both at once for a client type.
            void BindGameMessages()
            {
                groupsToJoin.Add("game");
                _connection.On<ShotMessage>("ShotMessageAvailable", ShotMessageAvailable);
            }

            void BindUpdaterRequests()
            {
                groupsToJoin.Add("updater");
                _connection.On<UpdateCommand, string>("UpdateCommandRequest", UpdateCommandRequest);
            }

            void BindUpdaterResponses()
            {
                groupsToJoin.Add("updater");
                _connection.On<UpdateCommandResult>("UpdateCommandResponse", UpdateCommandResponse);
            }

            void BindCoreRequests()
            {
                groupsToJoin.Add("core");
                _connection.On<string>("GetServerStatusRequest", GetServerStatusRequest);
                _connection.On<TrackingCommandRequestParams, string>("TrackingCommandRequest", TrackingCommandRequest);
            }

            void BindCoreResponses()
            {
                groupsToJoin.Add("core");
                _connection.On<TrackingCommandResult>("TrackingCommandResponse", TrackingCommandResponse);
                _connection.On<GetServerStatusResult>("GetServerStatusResponse", GetServerStatusResponse);
                _connection.On<TrackingEvent>("TrackingEventAvailable", TrackingEventAvailable);
            }

            // The handlers must be registered before the connection starts, which is why this runs
            // in the constructor ahead of ConnectAsync.
            switch (_options.ClientType)
            {
                case ClientType.Core:
                    BindCoreRequests();
                    BindUpdaterRequests();
                    break;
                // Unknown is bound exactly like Game.
                case ClientType.Unknown:
                    BindCoreResponses();
                    BindGameMessages();
                    break;
                case ClientType.Game:
                    BindCoreResponses();
                    BindGameMessages();
                    break;
                case ClientType.Cli:
                    BindCoreResponses();
                    BindUpdaterResponses();
                    BindGameMessages();
                    break;
                case ClientType.Api:
                    BindCoreResponses();
                    BindCoreRequests();
                    BindGameMessages();
                    break;
                case ClientType.FSUpdater:
                    BindUpdaterRequests();
                    break;
                case ClientType.FSOS:
                case ClientType.FSLauncher:
                    BindUpdaterResponses();
                    break;
                // Client types not listed join no groups and get only the GroupMessage handler.
                default:
                    break;
            }

            _connection.On<string>("GroupMessage", GroupMessage);
            return groupsToJoin.ToList();
        }

        /// <summary>
        ///     Attempts to make a connection with the <see cref="Api"/>.
        /// </summary>
        /// <returns><see cref="Task"/></returns>
        protected internal virtual async Task ConnectAsync()
        {
            try
            {
                // Only HttpRequestException is retried; any other start failure ends in the catch
                // below and no further attempt is made from here.
                await Policy
                    .Handle<HttpRequestException>()
                    .WaitAndRetryForeverAsync(
                        retryCount => TimeSpan.FromSeconds(Math.Min(Math.Pow(2, retryCount), 30)),
                        async (exception, retryCount, retryAttemptInterval) =>
                        {
                            _logger.LogWarning("Unable to connect to the TortaNex Api ({ExceptionType})... Trying again in {RetryAttemptInterval} (attempt #{RetryCount})", exception.GetType(), retryAttemptInterval, retryCount);
                            await Task.CompletedTask;
                        })
                    .ExecuteAsync(async () =>
                    {
                        await _connection.StartAsync()
                            .ConfigureAwait(false);
                    })
                    .ContinueWith(_ =>
                        _groups.ForEach(async group =>
                            await JoinGroup(group).ConfigureAwait(false)),
                        TaskContinuationOptions.OnlyOnRanToCompletion)
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An Exception was caught while connecting to the TortaNex Api");
            }
        }

        /// <summary>
        ///     Attempts to join the specified group.
        /// </summary>
        /// <param name="groupName">Name of the group to join</param>
        /// <returns><see cref="Task"/></returns>
        private async Task JoinGroup(string groupName)
        {
            try
            {
                // Group membership is kept on the server per connection, so joining is repeated
                // after every new or restored connection.
                await _connection.InvokeAsync("AddToGroup", groupName)
                  .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Join errors are logged and not rethrown, so one failed group does not stop the
                // others.
                _logger.LogError("A(n) {ExceptionType} was caught while joining group {GroupName}. Details: {@Exception}", ex.GetType(), groupName, ex);
            }
        }

        /// <summary>
        ///     Handles a <see cref="IHubConnection"/> "Closed" event raised
        ///     when the connection to the <see cref="Api"/> is closed, and prior
        ///     to the invokation of the "Reconnected" event.
        /// </summary>
        /// <param name="e"></param>
        /// <returns><see cref="Task"/></returns>
        private async Task ConnectionClosed(Exception e)
        {
            if (e is null)
            {
                _logger.LogWarning("The connection to the TortaNex Api was closed with no exception provided");
            }
            else
            {
                _logger.LogError("The connection to the TortaNex api was closed. Details: {@Exception}", e);
            }

            // Add delay to avoid hammering the API endpoint in the case of 100k clients
            // that could happen to cycle in phase-step.
            await Task.Delay(TimeSpan.FromSeconds(new Random().Next(5, 15))).ConfigureAwait(false);

            // No need to await this connection - it will run infinitely until connected
            _ = ConnectAsync().ConfigureAwait(false);
        }

        /// <summary>
        ///     Handles a <see cref="IHubConnection"/> "Reconnected" event raised
        ///     when a successful connection is made to the <see cref="Api"/>.
        /// </summary>
        /// <returns><see cref="Task"/></returns>
        private Task ConnectionReconnected(string connectionId)
        {
            // A restored connection may have a new connection id, so membership from the previous
            // connection cannot be assumed.
            if (connectionId is not null)
            {
                _logger.LogDebug("The connection to the TortaNex Api was re-established ({ConnectionId})", connectionId);
            }
            else
            {
                _logger.LogWarning("The connection to the TortaNex Api was re-established, but no connection id was provided");
            }

            // Groups are rejoined without waiting; messages sent to a group before its join
            // completes are not received.
            _groups.ForEach(async groupName =>
                await JoinGroup(groupName).ConfigureAwait(false));

            return Task.CompletedTask;
        }

        /// <summary>
        ///     Handles a <see cref="IHubConnection"/> "Reconnecting" event raised
        ///     when a the connection to the <see cref="Api"/> was lost or closed,
        ///     subsequent to the "Closed" event.
        /// </summary>
        /// <param name="e"></param>
        /// <returns><see cref="Task"/></returns>
        private Task ConnectionReconnecting(Exception e)
        {
            _logger.LogDebug("Attempting to reconnect to the TortaNex Api...");

            // A null exception means the drop was not caused by an error, so only the debug entry
            // is written.
            if (e is not null)
                _logger.LogError("The connection to the TortaNex api was lost. Details: {@Exception}", e);

            return Task.CompletedTask;
        }
    }
}
