using TortaNex.Core.Models;
using System;

namespace TortaNex.Core.Interfaces
{
    /// <summary>
    /// Provides universal shot handler operations.
    /// </summary>
    public interface IShotHandler : IDisposable
    {
        /// <summary>
        /// Occurs when a shot is received.
        /// Subscribed observers will be informed of the inbound shot data.
        /// </summary>
        event EventHandler<ReceivedShotDataEventArgs> ShotDataReceived;

        /// <summary>
        /// The shot detection type used in this shot handler instance.
        /// </summary>
        ShotDetectionType DetectionType { get; }

        /// <summary>
        /// Indicates whether the shot handler is initialized.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Indicates whether the shot handler is actively looking for shots.
        /// </summary>
        bool IsWaitingForShot { get; }

        /// <summary>
        /// Indicates whether the shot handler is currently simulated.
        /// </summary>
        bool IsInSimulationMode { get; set; }

        /// <summary>
        /// Indicates whether a <see cref="ISwingHandler"/> is set within this shot handler.
        /// </summary>
        bool IsSwingHandlerCameraAvailable { get; }

        /// <summary>
        /// Indicates whether the shot handler should wait for a swing before 
        /// stopping shot detection.
        /// </summary>
        bool StopWaitingForShotAfterShot { get; }

        /// <summary>
        /// Represents the shot detection type sensor's accuracy.
        /// </summary>
        SensorAccuracy Accuracy { get; }

        /// <summary>
        /// Initializes the device for shot detection.
        /// </summary>
        /// <returns>True if the shot handler initliazed succefully, False otherwise.</returns>
        bool Initialize();

        /// <summary>
        /// Alerts the shot handler that the device will shut down.
        /// Releases unmanaged resources for the shot handler.
        /// </summary>
        /// <returns>True if the shot handler shutdown successfully, False otherwise.</returns>
        bool Shutdown();

        /// <summary>
        /// Sets the shot handler to begin looking for shots.
        /// </summary>
        /// <returns>True if the shot handler set to true, False otherwise.</returns>
        bool StartWaitingForShot();

        /// <summary>
        /// Returns the shot handler to non-actively looking for shots.
        /// </summary>
        bool StopWaitingForShot();

        /// <summary>
        /// Updates the references to a <see cref="ISwingHandler"/> for this shot handler.
        /// </summary>
        /// <param name="swingHandler">A reference to a <see cref="ISwingHandler"/>.</param>
        void SetSwingHandler(ISwingHandler swingHandler);

        /// <summary>
        /// Injects a simulated shot into the shot detector.
        /// </summary>
        /// <param name="shotMessage">A simulated incoming shot from another system (i.e. FSGames).</param>
        bool InjectSimulatedShot(ShotMessage shotMessage, ShotDetectedEvent shotDetectedEvent = null);
        
        /// <summary>
        /// Notifies subscribed observers that a shot was received.
        /// </summary>
        /// <param name="e">The <see cref="ReceivedShotDataEventArgs"/> pertaining to the received shot.</param>
        void OnShotDataReceived(ReceivedShotDataEventArgs e);
    }
}
