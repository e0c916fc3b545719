/*
 * Declares one Task-returning method per hub message, each taking that message's payload;
 * IApiClient inherits this interface, so every API client implements them all.
 */
using TortaNex.Core.Api.Kit.Device;
using TortaNex.Core.Models;
using System.Threading.Tasks;

namespace TortaNex.Core.Api.Client
{
    public interface IApiHubClient
    {
        Task GroupMessage(string message);
        /// <summary>
        /// Request methods also take requestConnectionId, the same ID IApiClient's Send...Response
        /// methods take to address a reply; the matching Response methods carry only the result.
        /// </summary>
        Task TrackingCommandRequest(TrackingCommandRequestParams command, string requestConnectionId);
        Task TrackingCommandResponse(TrackingCommandResult result);
        Task UpdateCommandRequest(UpdateCommand command, string requestConnectionId);
        Task UpdateCommandResponse(UpdateCommandResult result);
        Task GetServerStatusRequest(string requestConnectionId);
        Task GetServerStatusResponse(GetServerStatusResult result);
        Task TrackingEventAvailable(TrackingEvent trackingEvent);
        Task ShotMessageAvailable(ShotMessage message);
        Task ShotCompleteMessageAvailable(ShotCompleteMessage message);
        Task SwingVideoMessageAvailable(SwingVideoMessage message);
        Task CameraDetectionStatusMessageAvailable(CameraDetectionStatusMessage message);
    }
}
