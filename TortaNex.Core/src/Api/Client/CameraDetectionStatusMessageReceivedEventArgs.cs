/*
 * Event data carrying one camera detection status message, set in the constructor and read-only
 * afterwards.
 */
using System;
using TortaNex.Core.Models;

namespace TortaNex.Core.Api.Client;

public class CameraDetectionStatusMessageReceivedEventArgs : EventArgs
{
    public CameraDetectionStatusMessageReceivedEventArgs(CameraDetectionStatusMessage cameraDetectionStatusMessage)
    {
        CameraDetectionStatusMessage = cameraDetectionStatusMessage;

    }

    public CameraDetectionStatusMessage CameraDetectionStatusMessage { get; }
}
