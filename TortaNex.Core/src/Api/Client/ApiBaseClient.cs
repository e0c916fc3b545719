/*
 * Wraps a SignalR hub connection so the app can send commands and messages to a hub and receive
 * them back as .NET events. The constructor builds or accepts an IHubConnection, registers hub
 * handlers and picks group names from the configured ClientType, then hooks the connection's
 * Closed, Reconnected and Reconnecting events. ConnectAsync starts the connection with unbounded
 * retries and joins those groups. Request methods invoke a hub method, then wait on the matching
 * response event, which a hub callback raises, racing it against a timer. A closed connection
 * leads to a new ConnectAsync after a delay unless DisconnectAsync has cancelled the shared token
 * source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Security;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using TortaNex.Core.Models;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Polly;

namespace TortaNex.Core.Api.Client
{
    /// <summary>
    /// Implements IApiHubClient in two directions: its public callback methods are what the hub
    /// calls into, and its Send and Get methods are what the rest of the app calls out through.
    /// Subclasses can override the command, connect and disconnect methods and can read _options.
    /// </summary>
    public class ApiBaseClient : IDisposable, IApiHubClient
    {
        /// <summary>
        /// Used in two places: as the wait for a command response, and as the pause after a closed
        /// connection before ConnectAsync is tried again.
        /// </summary>
        private const int CommandTimeoutInSeconds = 15;
        /// <summary>
        /// Upper bound in seconds on the backoff between start attempts in ConnectAsync.
        /// </summary>
        private const int ConnectTimeoutInSeconds = 30;
        private const int ReconnectTimeoutInSeconds = 120;
        /// <summary>
        /// Shorter wait used only by GetServerStatus, which returns null after 3 seconds without a
        /// response.
        /// </summary>
        private const int GetServerStatusTimeoutInSeconds = 3;

        private readonly ILogger<ApiBaseClient> _logger;
        private readonly IHubConnection _connection;
        /// <summary>
        /// Group names chosen once in the constructor from ClientType, with no duplicates; joined
        /// after each successful start and after each automatic reconnect.
        /// </summary>
        private readonly List<string> _groups;
        protected readonly ApiClientOptions _options;

        /// <summary>
        /// Created on the first ConnectAsync, linked to that call's token, and kept for later
        /// calls; DisconnectAsync cancels it and ConnectionClosed checks it before reconnecting.
        /// </summary>
        private CancellationTokenSource _connectionCts;
        /// <summary>
        /// Marks the instance disposed so later Dispose calls skip the work.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// The connection must exist before GenerateClientBindings runs, because that method
        /// registers handlers on it; a non-null hubConnection is used instead of building one.
        /// </summary>
        public ApiBaseClient(ILogger<ApiBaseClient> logger, ApiClientOptions options, IHubConnection hubConnection = null)
        {
            _logger = logger;
            _options = options;
            _connection = hubConnection ?? BuildConnection();
            _groups = GenerateClientBindings();
            // Hooked here and unhooked only in Dispose(true).
            _connection.Closed += ConnectionClosed;
            _connection.Reconnected += ConnectionReconnected;
            _connection.Reconnecting += ConnectionReconnecting;
        }

        /// <summary>
        /// Reads CurrentValue once, so later changes to the monitored options don't reach this
        /// instance.
        /// </summary>
        public ApiBaseClient(ILogger<ApiBaseClient> logger, IOptionsMonitor<ApiClientOptions> options) : this(logger, options.CurrentValue)
        {
        }

        #region Commands

        /// <summary>
        /// Sends an update command and waits up to CommandTimeoutInSeconds for an
        /// UpdateCommandResponse, returning its result or null on timeout. The first
        /// UpdateCommandResponseReceived event after the subscription is taken, whichever request
        /// it answers. Exceptions from connecting or invoking are not caught here and reach the
        /// caller.
        /// </summary>
        public virtual async Task<UpdateCommandResult> SendUpdateCommand(UpdateCommand command)
        {
            async Task ProcessCommand()
            {
                await _connection.EnsureConnected();
                // The hub method name is nameof(UpdateCommandRequest), the same name the receiving
                // side binds in UpdateCommandConsumer.
                await _connection.InvokeAsync(nameof(UpdateCommandRequest), command).ConfigureAwait(false);
            }

            UpdateCommandResult result = null;
            // FromEventPattern subscribes to this instance's own event, which
            // UpdateCommandResponse raises when the hub calls back; Take(1) completes after one
            // event and Replay keeps it for the await below.
            var updateCommandResponseReceived = Observable.FromEventPattern<UpdateCommandResponseEventArgs>(this, nameof(UpdateCommandResponseReceived)).Take(1).Replay();
            // Connected before the request is sent, so a response that arrives before the wait below is kept.
            using var updateCommandResponseSubscription = updateCommandResponseReceived.Connect();
            await ProcessCommand();
            // Emits null once after 15 seconds, typed like the response stream so Amb can race the
            // two.
            var timeout = Observable.Timer(TimeSpan.FromSeconds(CommandTimeoutInSeconds)).Select(_ => (EventPattern<UpdateCommandResponseEventArgs>) null);
            // Amb follows whichever source emits first and drops the other; a response at 2
            // seconds returns its event pattern, while 15 seconds of silence returns null.
            var awaitedResult = await Observable.Amb(updateCommandResponseReceived, timeout);
            if (awaitedResult != null)
            {
                _logger.LogDebug("{ResponseName} was received before timing out", nameof(UpdateCommandResponse));
            }
            else
            {
                _logger.LogWarning("{ResponseName} was not received within the timeout window ({ResponseTimeoutInSeconds}s)", nameof(UpdateCommandResponse), CommandTimeoutInSeconds);
            }

            // A timeout gives null here, and so does a response whose payload was null, so the
            // return value alone doesn't tell the two apart.
            result = awaitedResult?.EventArgs?.UpdateCommandResult;
            return result;
        }

        /// <summary>
        /// Answers an update request by passing the requester's connection id as the first hub
        /// argument. Any exception is logged and swallowed, so the caller never sees a failure.
        /// </summary>
        public async Task SendUpdateCommandResponse(string requestConnectionId, UpdateCommandResult result)
        {
            _logger.LogTrace("{MethodName} called ({RequestConnectionId}): {@Result}", nameof(SendUpdateCommandResponse), requestConnectionId, result);

            try
            {
                await _connection.EnsureConnected();
                // Invokes UpdateCommandResponse on the hub, the name that UpdateCommandProducer
                // binds on requesting clients.
                await _connection.InvokeAsync(nameof(UpdateCommandResponse), requestConnectionId, result).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogError("A(n) {ExceptionType} was caught while sending an update command response. Details: {@Exception}", e.GetType(), e);
            }
        }

        /// <summary>
        /// Same pattern as SendUpdateCommand, with TrackingCommandResponseReceived as the awaited
        /// event and the same 15-second limit; returns null on timeout and lets connect or invoke
        /// exceptions reach the caller.
        /// </summary>
        public virtual async Task<TrackingCommandResult> SendTrackingCommand(TrackingCommandRequestParams command)
        {
            async Task ProcessCommand()
            {
                await _connection.EnsureConnected();
                // Matches the name that TrackingCommandConsumer binds on the receiving side.
                await _connection.InvokeAsync(nameof(TrackingCommandRequest), command).ConfigureAwait(false);
            }

            TrackingCommandResult result = null;
            var trackingCommandResponseReceived = Observable.FromEventPattern<TrackingCommandResponseEventArgs>(this, nameof(TrackingCommandResponseReceived)).Take(1).Replay();
            // Connected before ProcessCommand for the same reason as in SendUpdateCommand: an
            // early response is replayed rather than lost.
            using var trackingCommandResponseSubscription = trackingCommandResponseReceived.Connect();
            await ProcessCommand();
            var timeout = Observable.Timer(TimeSpan.FromSeconds(CommandTimeoutInSeconds)).Select(_ => (EventPattern<TrackingCommandResponseEventArgs>) null);
            var awaitedResult = await Observable.Amb(trackingCommandResponseReceived, timeout);
            if (awaitedResult != null)
            {
                _logger.LogDebug("{ResponseName} was received before timing out", nameof(TrackingCommandResponse));
            }
            else
            {
                _logger.LogWarning("{ResponseName} was not received within the timeout window ({ResponseTimeoutInSeconds}s)", nameof(TrackingCommandResponse), CommandTimeoutInSeconds);
            }

            result = awaitedResult?.EventArgs?.TrackingCommandResult;
            return result;
        }

        /// <summary>
        /// One-way send: nothing waits for a reply, and with no try/catch any connect or invoke
        /// failure reaches the caller.
        /// </summary>
        public async Task SendTrackingEventAsync(TrackingEvent trackingEvent)
        {
            await _connection.EnsureConnected();
            await _connection.InvokeAsync(nameof(TrackingEventAvailable), trackingEvent).ConfigureAwait(false);
        }

        /// <summary>
        /// One-way like SendTrackingEventAsync. The hub method name comes from nameof of the
        /// matching callback, so renaming that callback also renames the hub method.
        /// </summary>
        public async Task SendSwingVideoMessageAsync(SwingVideoMessage swingVideoMessage)
        {
            await _connection.EnsureConnected();
            await _connection.InvokeAsync(nameof(SwingVideoMessageAvailable), swingVideoMessage).ConfigureAwait(false);
        }

        /// <summary>
        /// One-way; received by clients that bound ShotMessageAvailable in ShotMessageConsumer.
        /// </summary>
        public async Task SendShotMessageAsync(ShotMessage shotMessage)
        {
            await _connection.EnsureConnected();
            await _connection.InvokeAsync(nameof(ShotMessageAvailable), shotMessage).ConfigureAwait(false);
        }

        /// <summary>
        /// One-way; received by clients that bound ShotCompleteMessageAvailable in
        /// TrackingCommandConsumer.
        /// </summary>
        public async Task SendShotCompleteMessageAsync(ShotCompleteMessage shotCompleteMessage)
        {
            await _connection.EnsureConnected();
            await _connection.InvokeAsync(nameof(ShotCompleteMessageAvailable), shotCompleteMessage).ConfigureAwait(false);
        }

        /// <summary>
        /// Mirrors SendUpdateCommandResponse for tracking results: logs and swallows any exception.
        /// </summary>
        public async Task SendTrackingCommandResponse(string requestConnectionId, TrackingCommandResult result)
        {
            _logger.LogTrace("{MethodName} called ({RequestConnectionId}): {@Result}", nameof(SendTrackingCommandResponse), requestConnectionId, result);

            try
            {
                await _connection.EnsureConnected();
                await _connection.InvokeAsync(nameof(TrackingCommandResponse), requestConnectionId, result).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogError("A(n) {ExceptionType} was caught while sending a tracking command response. Details: {@Exception}", e.GetType(), e);
            }
        }

        /// <summary>
        /// Unlike the other one-way sends, this one catches and logs every exception instead of
        /// letting it reach the caller.
        /// </summary>
        public async Task SendCameraDetectionStatusMessageAsync(CameraDetectionStatusMessage message)
        {
            try
            {
                await _connection.EnsureConnected();
                await _connection.InvokeAsync(nameof(CameraDetectionStatusMessageAvailable), message).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogError("A(n) {ExceptionType} was caught while sending a camera detection status message. Details: {@Exception}", e.GetType(), e);
            }
        }

        /// <summary>
        /// Asks the hub for server status and waits at most GetServerStatusTimeoutInSeconds (3) for
        /// a GetServerStatusResponse. Unlike the command methods, it logs nothing on success.
        /// Exceptions from connecting or invoking reach the caller.
        /// </summary>
        public async Task<GetServerStatusResult> GetServerStatus()
        {
            async Task ProcessCommand()
            {
                await _connection.EnsureConnected();
                // The request carries no arguments; the answer arrives through the
                // GetServerStatusResponse callback, which TrackingCommandProducer binds.
                await _connection.InvokeAsync(nameof(GetServerStatusRequest)).ConfigureAwait(false);
            }

            _logger.LogTrace("Processing request to get server status");
            GetServerStatusResult result = null;
            var getStatusResponseReceived = Observable.FromEventPattern<GetServerStatusResponseEventArgs>(this, nameof(GetServerStatusResponseReceived)).Take(1).Replay();
            using var getStatusResponseSubscription = getStatusResponseReceived.Connect();
            await ProcessCommand();
            var timeout = Observable.Timer(TimeSpan.FromSeconds(GetServerStatusTimeoutInSeconds)).Select(_ => (EventPattern<GetServerStatusResponseEventArgs>)null);
            var awaitedResult = await Observable.Amb(getStatusResponseReceived, timeout);
            if (awaitedResult == null)
            {
                _logger.LogWarning("{ResponseName} was not received within the timeout window ({GetServerStatusTimeoutInSeconds}s)", nameof(GetServerStatusResponse), GetServerStatusTimeoutInSeconds);
            }

            result = awaitedResult?.EventArgs?.GetServerStatusResult;
            return result;
        }

        /// <summary>
        /// Logs and swallows any exception, like the other response senders.
        /// </summary>
        public async Task SendGetServerStatusResponse(string requestConnectionId, GetServerStatusResult result)
        {
            _logger.LogTrace("{MethodName} called: {@Result}", nameof(SendGetServerStatusResponse), result);

            try
            {
                await _connection.EnsureConnected();
                await _connection.InvokeAsync(nameof(GetServerStatusResponse), requestConnectionId, result).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogError("A(n) {ExceptionType} was caught while sending a get server status response. Details: {@Exception}", e.GetType(), e);
            }
        }


        #endregion Commands

        #region Callbacks

        /// <summary>
        /// Hub callbacks: each is bound by name in GenerateClientBindings, logs at trace level,
        /// raises its event synchronously so subscribers run inside the callback, and returns a
        /// completed task.
        /// </summary>
        public Task TrackingCommandRequest(TrackingCommandRequestParams command, string requestConnectionId)
        {
            _logger.LogTrace("{MethodName} event was received: ({TrackingCommand}, {RequestConnectionId})", nameof(TrackingCommandRequest), command, requestConnectionId);
            OnTrackingCommandRequestReceived(new TrackingCommandRequestEventArgs(command, requestConnectionId));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Raising TrackingCommandResponseReceived is what completes a pending SendTrackingCommand
        /// wait.
        /// </summary>
        public Task TrackingCommandResponse(TrackingCommandResult result)
        {
            _logger.LogTrace("{MethodName} event was received: {@TrackingCommandResult}", nameof(TrackingCommandResponse), result);
            OnTrackingCommandResponseReceived(new TrackingCommandResponseEventArgs(result));
            return Task.CompletedTask;
        }

        public Task UpdateCommandRequest(UpdateCommand command, string requestConnectionId)
        {
            _logger.LogTrace("{MethodName} event was received: {UpdateCommand}", nameof(UpdateCommandRequest), command);
            OnUpdateCommandRequestReceived(new UpdateCommandRequestEventArgs(command, requestConnectionId));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Raising UpdateCommandResponseReceived is what completes a pending SendUpdateCommand
        /// wait.
        /// </summary>
        public Task UpdateCommandResponse(UpdateCommandResult result)
        {
            _logger.LogTrace("{MethodName} event was received: {@UpdateCommandResult}", nameof(UpdateCommandResponse), result);
            OnUpdateCommandResponseReceived(new UpdateCommandResponseEventArgs(result));
            return Task.CompletedTask;
        }

        public Task ShotMessageAvailable(ShotMessage message)
        {
            _logger.LogTrace("{MethodName} event was received: {@ShotMessage}", nameof(ShotMessageAvailable), message);
            OnShotMessageReceived(new ShotMessageReceivedEventArgs(message));
            return Task.CompletedTask;
        }

        public Task ShotCompleteMessageAvailable(ShotCompleteMessage message)
        {
            _logger.LogTrace("{MethodName} event was received: {@ShotCompleteMessage}", nameof(ShotCompleteMessageAvailable), message);
            OnShotCompleteMessageReceived(new ShotCompleteMessageReceivedEventArgs(message));
            return Task.CompletedTask;
        }

        public Task CameraDetectionStatusMessageAvailable(CameraDetectionStatusMessage message)
        {
            _logger.LogTrace("{MethodName} event was received: {@CameraDetectionStatusMessage}", nameof(CameraDetectionStatusMessageAvailable), message);
            OnCameraDetectionStatusMessageReceived(new CameraDetectionStatusMessageReceivedEventArgs(message));
            return Task.CompletedTask;
        }

        public Task TrackingEventAvailable(TrackingEvent trackingEvent)
        {
            _logger.LogTrace("{MethodName} event was received: {@TrackingEvent}", nameof(TrackingEventAvailable), trackingEvent);
            OnTrackingEventReceived(new TrackingEventReceivedEventArgs(trackingEvent));
            return Task.CompletedTask;
        }

        public Task SwingVideoMessageAvailable(SwingVideoMessage message)
        {
            _logger.LogTrace("{MethodName} event was received: {@SwingVideoMessage}", nameof(SwingVideoMessageAvailable), message);
            OnSwingVideoReceived(new SwingVideoAvailableEventArgs(message));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Bound for every ClientType; it only logs, so no event is raised for group messages.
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

        /// <summary>
        /// Raises GetServerStatusResponseReceived, which a pending GetServerStatus is waiting on.
        /// </summary>
        public Task GetServerStatusResponse(GetServerStatusResult result)
        {
            _logger.LogTrace("A response to get the server status has been received");
            OnGetServerStatusResponseReceived(new GetServerStatusResponseEventArgs(result));
            return Task.CompletedTask;
        }


        /// <summary>
        /// Raised only through the On helpers below, each from its hub callback; SendUpdateCommand,
        /// SendTrackingCommand and GetServerStatus also subscribe to the response events for the
        /// span of one call.
        /// </summary>
        public event EventHandler<CameraDetectionStatusMessageReceivedEventArgs> CameraDetectionStatusMessageReceived;
        public event EventHandler<GetServerStatusRequestEventArgs> GetServerStatusRequestReceived;
        public event EventHandler<GetServerStatusResponseEventArgs> GetServerStatusResponseReceived;
        public event EventHandler<ShotCompleteMessageReceivedEventArgs> ShotCompleteMessageReceived;
        public event EventHandler<ShotMessageReceivedEventArgs> ShotMessageReceived;
        public event EventHandler<SwingVideoAvailableEventArgs> SwingVideoReceived;
        public event EventHandler<TrackingCommandRequestEventArgs> TrackingCommandRequestReceived;
        public event EventHandler<TrackingCommandResponseEventArgs> TrackingCommandResponseReceived;
        public event EventHandler<TrackingEventReceivedEventArgs> TrackingEventReceived;
        public event EventHandler<UpdateCommandRequestEventArgs> UpdateCommandRequestReceived;
        public event EventHandler<UpdateCommandResponseEventArgs> UpdateCommandResponseReceived;

        #endregion Callbacks

        /// <summary>
        /// Dispose(true) releases the connection, and SuppressFinalize then skips the finalizer.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing true, it unhooks the three connection events before disposing the
        /// connection, so a close during disposal doesn't start ConnectionClosed's reconnect. With
        /// disposing false, as from the finalizer, it only sets _disposed.
        /// </summary>
        protected virtual async void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    _connection.Closed -= ConnectionClosed;
                    _connection.Reconnected -= ConnectionReconnected;
                    _connection.Reconnecting -= ConnectionReconnecting;
                    await _connection.DisposeAsync().ConfigureAwait(false);
                }

                _disposed = true;
            }
        }

        /// <summary>
        /// Runs only if Dispose was never called and touches no managed objects.
        /// </summary>
        ~ApiBaseClient()
        {
            Dispose(false);
        }

        /// <summary>
        /// Builds a hub connection for _options.Url using the Newtonsoft JSON protocol and the
        /// SignalR client's automatic reconnect, wrapped in HubConnection to fit IHubConnection.
        /// </summary>
        private IHubConnection BuildConnection()
        {
            var hubConnectionBuilder = new HubConnectionBuilder()
                .WithUrl(_options.Url, options =>
                {
                    // The factory receives the handler SignalR created and returns it; a
                    // certificate callback is added only when it is an HttpClientHandler, and
                    // other handler types are returned unchanged.
                    options.HttpMessageHandlerFactory = handler =>
                    {
                        if (handler is HttpClientHandler clientHandler)
                        {
                            // Accepts a server certificate when there are no SSL policy errors, or
                            // when the request goes to a loopback address; a null sender or URI
                            // counts as not loopback.
                            clientHandler.ServerCertificateCustomValidationCallback += (sender, certificate, chain, sslPolicyErrors) =>
                                sslPolicyErrors == SslPolicyErrors.None || (sender?.RequestUri?.IsLoopback ?? false);
                        }

                        return handler;
                    };
                })
                .AddNewtonsoftJsonProtocol()
                .WithAutomaticReconnect();

            return new HubConnection(hubConnectionBuilder.Build());
        }

        /// <summary>
        /// Registers hub callbacks by method name and collects group names from
        /// _options.ClientType. Each local function pairs a group with its handlers, and the
        /// HashSet drops repeats: Api adds core twice and game three times and ends with two
        /// groups. A ClientType without a case registers only GroupMessage and joins no group.
        /// </summary>
        private List<string> GenerateClientBindings()
        {
            var groupsToJoin = new HashSet<string>();

            void ShotMessageConsumer()
            {
                groupsToJoin.Add("game");
                _connection.On<ShotMessage>(nameof(ShotMessageAvailable), ShotMessageAvailable);
            }

            void CameraDetectionStatusMessageConsumer()
            {
                groupsToJoin.Add("game");
                _connection.On<CameraDetectionStatusMessage>(nameof(CameraDetectionStatusMessageAvailable), CameraDetectionStatusMessageAvailable);
            }

            void SwingVideoMessageConsumer()
            {
                groupsToJoin.Add("game");
                _connection.On<SwingVideoMessage>(nameof(SwingVideoMessageAvailable), SwingVideoMessageAvailable);
            }

            void UpdateCommandConsumer()
            {
                groupsToJoin.Add("updater");
                _connection.On<UpdateCommand, string>(nameof(UpdateCommandRequest), UpdateCommandRequest);
            }

            void UpdateCommandProducer()
            {
                groupsToJoin.Add("updater");
                _connection.On<UpdateCommandResult>(nameof(UpdateCommandResponse), UpdateCommandResponse);
            }

            void TrackingCommandConsumer()
            {
                groupsToJoin.Add("core");
                _connection.On<string>(nameof(GetServerStatusRequest), GetServerStatusRequest);
                _connection.On<TrackingCommandRequestParams, string>(nameof(TrackingCommandRequest), TrackingCommandRequest);
                _connection.On<ShotCompleteMessage>(nameof(ShotCompleteMessageAvailable), ShotCompleteMessageAvailable);
            }

            void TrackingCommandProducer()
            {
                groupsToJoin.Add("core");
                _connection.On<TrackingCommandResult>(nameof(TrackingCommandResponse), TrackingCommandResponse);
                _connection.On<GetServerStatusResult>(nameof(GetServerStatusResponse), GetServerStatusResponse);
                _connection.On<TrackingEvent>(nameof(TrackingEventAvailable), TrackingEventAvailable);
            }

            // Unknown and Game bind the same handlers and groups; FSOS has an empty label and
            // falls through to the FSLauncher case.
            switch (_options.ClientType)
            {
                case ClientType.Core:
                    TrackingCommandConsumer();
                    UpdateCommandConsumer();
                    break;
                case ClientType.Unknown:
                    TrackingCommandProducer();
                    ShotMessageConsumer();
                    CameraDetectionStatusMessageConsumer();
                    SwingVideoMessageConsumer();
                    break;
                case ClientType.Game:
                    TrackingCommandProducer();
                    ShotMessageConsumer();
                    CameraDetectionStatusMessageConsumer();
                    SwingVideoMessageConsumer();
                    break;
                case ClientType.Cli:
                    TrackingCommandProducer();
                    UpdateCommandProducer();
                    ShotMessageConsumer();
                    CameraDetectionStatusMessageConsumer();
                    SwingVideoMessageConsumer();
                    break;
                case ClientType.Api:
                    TrackingCommandProducer();
                    TrackingCommandConsumer();
                    ShotMessageConsumer();
                    CameraDetectionStatusMessageConsumer();
                    SwingVideoMessageConsumer();
                    break;
                case ClientType.FSUpdater:
                    UpdateCommandConsumer();
                    break;
                case ClientType.FSOS:
                case ClientType.FSLauncher:
                    UpdateCommandProducer();
                    break;
            }

            // Bound after the switch so every role logs group messages.
            _connection.On<string>("GroupMessage", GroupMessage);

            return groupsToJoin.ToList();
        }

        /// <summary>
        /// Starts the connection, retrying until it succeeds or _connectionCts is cancelled, then
        /// joins every group in _groups. Any exception that ends the retries is logged here and not
        /// rethrown.
        /// </summary>
        public virtual async Task ConnectAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                // ??= keeps the first source. Later calls, including ConnectionClosed's call with
                // a default token, reuse it, so cancelling the first caller's token or calling
                // DisconnectAsync stops them too.
                _connectionCts ??= CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                // Retries go on for HttpRequestException or TaskCanceledException until the linked
                // source is cancelled; any other exception ends the loop and is logged below. The
                // wait is 2^attempt seconds capped at ConnectTimeoutInSeconds, so attempts 1 to 5
                // wait 2, 4, 8, 16 and 30 seconds, and every later attempt waits 30.
                await Policy
                    .Handle<HttpRequestException>()
                    .Or<TaskCanceledException>()
                    .WaitAndRetryForeverAsync(retryCount => TimeSpan.FromSeconds(Math.Min(Math.Pow(2, retryCount), ConnectTimeoutInSeconds)),
                        (e, retryCount, retryAttemptInterval) =>
                        {
                            _logger.LogWarning(
                                "Unable to connect to the TortaNex Api ({ExceptionType})... Trying again in {RetryAttemptInterval} (attempt #{RetryCount})",
                                e.GetType(), retryAttemptInterval, retryCount);

                            return Task.CompletedTask;
                        }
                    )
                    .ExecuteAsync(async token => await _connection.StartAsync(token).ConfigureAwait(false), _connectionCts.Token)
                    .ContinueWith(_ => { _groups.ForEach(async group => await JoinGroup(group).ConfigureAwait(false)); }, TaskContinuationOptions.OnlyOnRanToCompletion)
                    .ConfigureAwait(false);

                // Reached only when StartAsync succeeded; after a failed or cancelled start, the
                // OnlyOnRanToCompletion continuation is itself cancelled, and awaiting it throws
                // into the catch below.
                _logger.LogDebug("The connection to the TortaNex Api was established");
            }
            catch (Exception e)
            {
                _logger.LogError(e, "An {ExceptionType} was caught while connecting to the fs-core api", e.GetType());
            }
        }

        /// <summary>
        /// Errors are logged and not rethrown. Once cancelled, _connectionCts stays cancelled for
        /// this instance, because ConnectAsync reuses it.
        /// </summary>
        public virtual async Task DisconnectAsync(CancellationToken cancellationToken = default)
        {
            try
            {
                // Only a connected hub is stopped. In every state the linked source is
                // cancelled so that retries and close-triggered reconnects stop.
                _connectionCts?.Cancel();
                if (_connection.State == HubConnectionState.Connected)
                {
                    await _connection.StopAsync(cancellationToken).ConfigureAwait(false);
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "An {ExceptionType} was caught while disconnecting from the fs-core api", e.GetType());
            }
        }

        /// <summary>
        /// Invokes the hub's AddToGroup for one name; failures are logged per group, so one failed
        /// join doesn't stop the others.
        /// </summary>
        private async Task JoinGroup(string groupName)
        {
            try
            {
                await _connection.InvokeAsync("AddToGroup", groupName).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogError("A(n) {ExceptionType} was caught while joining group {GroupName}. Details: {@Exception}", e.GetType(), groupName, e);
            }
        }

        /// <summary>
        /// Closed handler: logs the cause, waits CommandTimeoutInSeconds (15 s), then calls
        /// ConnectAsync with no token. Because the cancellation check follows the wait, a
        /// DisconnectAsync during those 15 seconds still prevents the reconnect.
        /// </summary>
        private async Task ConnectionClosed(Exception e)
        {
            if (e != null)
            {
                _logger.LogError("The connection to the TortaNex api was closed. Details: {@Exception}", e);
            }
            else
            {
                _logger.LogWarning("The connection to the TortaNex Api was closed with no exception provided");
            }

            await Task.Delay(TimeSpan.FromSeconds(CommandTimeoutInSeconds));

            // Don't try to reconnect if we requested the disconnect via CancellationTokens
            if (_connectionCts is {IsCancellationRequested: true})
            {
                return;
            }

            await ConnectAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Reconnected handler, raised after the automatic reconnect succeeds. SignalR keeps group
        /// membership per connection and a reconnect brings a new connection id, so every group in
        /// _groups is joined again.
        /// </summary>
        private Task ConnectionReconnected(string connectionId)
        {
            if (connectionId != null)
            {
                _logger.LogDebug("The connection to the TortaNex Api was re-established ({ConnectionId})", connectionId);
            }
            else
            {
                _logger.LogWarning("The connection to the TortaNex Api was re-established, but no connection id was provided");
            }

            _groups.ForEach(async groupName => await JoinGroup(groupName).ConfigureAwait(false));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Reconnecting handler: only logs; when present, the exception is the cause of the lost
        /// connection.
        /// </summary>
        private Task ConnectionReconnecting(Exception e)
        {
            _logger.LogDebug("Attempting to reconnect to the TortaNex Api...");
            if (e != null)
            {
                _logger.LogError("The connection to the TortaNex api was lost. Details: {@Exception}", e);
            }

            return Task.CompletedTask;
        }

        #region EventHandlers

        /// <summary>
        /// Each On helper raises its event only if it has subscribers; the null-conditional reads
        /// the delegate once, so a handler removed in between doesn't lead to a call on null.
        /// </summary>
        private void OnCameraDetectionStatusMessageReceived(CameraDetectionStatusMessageReceivedEventArgs args)
        {
            CameraDetectionStatusMessageReceived?.Invoke(this, args);
        }

        private void OnGetServerStatusRequestReceived(GetServerStatusRequestEventArgs args)
        {
            GetServerStatusRequestReceived?.Invoke(this, args);
        }

        private void OnGetServerStatusResponseReceived(GetServerStatusResponseEventArgs args)
        {
            GetServerStatusResponseReceived?.Invoke(this, args);
        }

        private void OnShotCompleteMessageReceived(ShotCompleteMessageReceivedEventArgs args)
        {
            ShotCompleteMessageReceived?.Invoke(this, args);
        }

        private void OnShotMessageReceived(ShotMessageReceivedEventArgs args)
        {
            ShotMessageReceived?.Invoke(this, args);
        }

        private void OnSwingVideoReceived(SwingVideoAvailableEventArgs args)
        {
            SwingVideoReceived?.Invoke(this, args);
        }

        private void OnTrackingCommandRequestReceived(TrackingCommandRequestEventArgs args)
        {
            TrackingCommandRequestReceived?.Invoke(this, args);
        }

        private void OnTrackingCommandResponseReceived(TrackingCommandResponseEventArgs args)
        {
            TrackingCommandResponseReceived?.Invoke(this, args);
        }

        private void OnTrackingEventReceived(TrackingEventReceivedEventArgs args)
        {
            TrackingEventReceived?.Invoke(this, args);
        }

        private void OnUpdateCommandRequestReceived(UpdateCommandRequestEventArgs args)
        {
            UpdateCommandRequestReceived?.Invoke(this, args);
        }

        private void OnUpdateCommandResponseReceived(UpdateCommandResponseEventArgs args)
        {
            UpdateCommandResponseReceived?.Invoke(this, args);
        }

        #endregion
    }
}
