using TortaNex.Core.Models;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TortaNex.Core.Api.Client
{
    /// <summary>
    /// Used to connect to an APIHost via SignalR from the client side.
    /// </summary>
    public interface IApiClient : IApiHubClient, IApiRestClient, IDisposable
    {
        /// <summary>
        /// Event to listen for <see cref="TrackingCommandRequestEventArgs"/>.
        /// </summary>
        event EventHandler<TrackingCommandRequestEventArgs> TrackingCommandRequestReceived;

        /// <summary>
        /// Event to listen for <see cref="TrackingCommandResponseEventArgs"/>.
        /// </summary>
        event EventHandler<TrackingCommandResponseEventArgs> TrackingCommandResponseReceived;

        /// <summary>
        /// Event to listen for <see cref="UpdateCommandRequestEventArgs"/>.
        /// </summary>
        event EventHandler<UpdateCommandRequestEventArgs> UpdateCommandRequestReceived;

        /// <summary>
        /// Event to listen for <see cref="UpdateCommandResponseEventArgs"/>.
        /// </summary>
        event EventHandler<UpdateCommandResponseEventArgs> UpdateCommandResponseReceived;

        /// <summary>
        /// Event to listen for <see cref="GetServerStatusRequestEventArgs"/>.
        /// </summary>
        event EventHandler<GetServerStatusRequestEventArgs> GetServerStatusRequestReceived;

        /// <summary>
        /// Event to listen for <see cref="GetServerStatusResponseEventArgs"/>.
        /// </summary>
        event EventHandler<GetServerStatusResponseEventArgs> GetServerStatusResponseReceived;

        /// <summary>
        /// Event to listen for <see cref="TrackingEventReceivedEventArgs"/>.
        /// </summary>
        event EventHandler<TrackingEventReceivedEventArgs> TrackingEventReceived;

        /// <summary>
        /// Event to listen for <see cref="ShotMessageReceivedEventArgs"/>
        /// </summary>
        event EventHandler<ShotMessageReceivedEventArgs> ShotMessageReceived;

        /// <summary>
        /// Event to listen for <see cref="ShotCompleteMessageReceivedEventArgs"/>
        /// </summary>
        event EventHandler<ShotCompleteMessageReceivedEventArgs> ShotCompleteMessageReceived;

        /// <summary>
        /// Event to listen for <see cref="SwingVideoAvailableEventArgs"/>
        /// </summary>
        event EventHandler<SwingVideoAvailableEventArgs> SwingVideoReceived;

        /// <summary>
        /// Event to listen for <see cref="CameraDetectionStatusMessageReceivedEventArgs"/>.
        /// </summary>
        event EventHandler<CameraDetectionStatusMessageReceivedEventArgs> CameraDetectionStatusMessageReceived;

        /// <summary>
        /// Returns true when the API client is authenticated with the server.
        /// </summary>
        bool Authenticated { get; }

        /// <summary>
        /// Triggers the SignalR Hub connection.
        /// </summary>
        Task ConnectAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Disconnects from the API.
        /// </summary>
        Task DisconnectAsync(CancellationToken cancellationToken = default);

        /// <summary>
        /// Authenticates the user with the given secret key.
        /// </summary>
        Task<bool> AuthenticateAsync(string secretKey, CancellationToken cancellationToken = default);

        /// <summary>
        /// Sends a tracking command to the API Hub server to be forwarded to the tracking software.
        /// </summary>
        /// <param name="command"><see cref="TrackingCommandRequestParams"/></param>
        /// <returns><see cref="TrackingCommandResult"/></returns>
        Task<TrackingCommandResult> SendTrackingCommand(TrackingCommandRequestParams command);

        /// <summary>
        /// Sends a respond to a <see cref="TrackingCommandRequestEventArgs"/> with the given <see cref="TrackingCommandResult"/> data.
        /// </summary>
        /// <param name="requestConnectionId">The ID of the client in the <see cref="TrackingCommandRequestEventArgs"/>.</param>
        /// <param name="result"><see cref="TrackingCommandResult"/></param>
        Task SendTrackingCommandResponse(string requestConnectionId, TrackingCommandResult result);

        /// <summary>
        /// Sends an update command to the API Hub server to be forwarded to the tracking software.
        /// </summary>
        /// <param name="command"><see cref="UpdateCommand"/></param>
        /// <returns><see cref="UpdateCommandResult"/></returns>
        Task<UpdateCommandResult> SendUpdateCommand(UpdateCommand command);

        /// <summary>
        /// Sends a response to a <see cref="UpdateCommandRequestEventArgs"/> with the given <see cref="UpdateCommandResult"/> data.
        /// </summary>
        /// <param name="requestConnectionId">The ID of the client in the <see cref="UpdateCommandRequestEventArgs"/>.</param>
        /// <param name="result"><see cref="UpdateCommandResult"/></param>
        Task SendUpdateCommandResponse(string requestConnectionId, UpdateCommandResult result);

        /// <summary>
        /// Sends a get server status request to the API server.
        /// </summary>
        /// <returns><see cref="GetServerStatusResult"/></returns>
        Task<GetServerStatusResult> GetServerStatus();

        /// <summary>
        /// Sends a response to a <see cref="GetServerStatusRequestEventArgs"/> with the given <see cref="GetServerStatusResult"/> data.
        /// </summary>
        /// <param name="requestConnectionId">The ID of the client in the <see cref="GetServerStatusRequestEventArgs"/>.</param>
        /// <param name="result"><see cref="GetServerStatusResult"/></param>
        Task SendGetServerStatusResponse(string requestConnectionId, GetServerStatusResult result);

        /// <summary>
        /// Sends a tracking event intended to be received by something else (i.e. not tracking software).
        /// </summary>
        /// <param name="trackingEvent"><see cref="TrackingEvent"/></param>
        Task SendTrackingEventAsync(TrackingEvent trackingEvent);

        /// <summary>
        /// Sends a shot message to the API server.
        /// </summary>
        /// <param name="shotMessage">The shot message to send to the server.</param>
        Task SendShotMessageAsync(ShotMessage shotMessage);

        /// <summary>
        /// Sends a shot complete message to the API server.
        /// </summary>
        /// <param name="shotCompleteMessage">The shot complete message to send to the server.</param>
        Task SendShotCompleteMessageAsync(ShotCompleteMessage shotCompleteMessage);

        /// <summary>
        /// Sends a swing video message to the API server.
        /// </summary>
        /// <param name="swingVideoMessage">The swing video message to send to the server.</param>
        Task SendSwingVideoMessageAsync(SwingVideoMessage swingVideoMessage);

        /// <summary>
        /// Sends a camera detection status message to the API Server.
        /// </summary>
        /// <param name="message">The camera detection status message to send.</param>
        Task SendCameraDetectionStatusMessageAsync(CameraDetectionStatusMessage message);
    }

}
