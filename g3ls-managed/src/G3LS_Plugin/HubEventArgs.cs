/*
 * Wraps single hub messages and state values in EventArgs so the events of IG3lsHubMethods can
 * hand them to handlers; each wrapper takes its payload once in the constructor and exposes it
 * read-only, and a null argument is stored as it is.
 */
using Torbenia.G3Ls;
using System;

namespace G3LS_Plugin
{
    public class G3lsShotEventArgs : EventArgs
    {
        public G3lsShotEventArgs(G3lsShot shot) { Shot = shot; }
        public G3lsShot Shot { get; }
    }

    /// <summary>
    /// Both Plane1EventReceived and Plane2EventReceived use this type, and it carries no plane
    /// number, so a handler can tell the planes apart only by which event it is attached to.
    /// </summary>
    public class PlaneEventArgs : EventArgs
    {
        public PlaneEventArgs(PlaneEvent planeEvent) { theEvent = planeEvent; }
        public PlaneEvent theEvent { get; }
    }

    public class CameraEventArgs : EventArgs
    {
        public CameraEventArgs(CameraEvent cameraEvent) { theEvent = cameraEvent; }
        public CameraEvent theEvent { get; }
    }

    public class ShotLogEventArgs : EventArgs
    {
        public ShotLogEventArgs(ShotLog shotLog) { theEvent = shotLog; }
        public ShotLog theEvent { get; }
    }

    public class HubStateEventArgs : EventArgs
    {
        public HubStateEventArgs(HubStateEnum hubState) { theEvent = hubState; }
        public HubStateEnum theEvent { get; }
    }

    public class TrackingStateEventArgs : EventArgs
    {
        public TrackingStateEventArgs(TrackingStateEnum trackingState) { theEvent = trackingState; }
        public TrackingStateEnum theEvent { get; }
    }

    public class DetailedShotDataEventArgs : EventArgs
    {
        public DetailedShotDataEventArgs(DetailedShotData detailedShot) { theDetailedShot = detailedShot; }
        public DetailedShotData theDetailedShot { get; }
    }
}
