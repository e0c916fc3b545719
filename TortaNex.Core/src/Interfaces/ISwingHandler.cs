using TortaNex.Core.Models;
using System;

namespace TortaNex.Core.Interfaces
{
    /// <summary>
    /// Provides universal swing handler operations.
    /// </summary>
    public interface ISwingHandler : IDisposable
    {
        /// <summary>
        /// Occurs when a ball's location is updated.
        /// Subscribed observers will be informed of the updated ball data.
        /// </summary>
        event EventHandler<ReceivedShotDataEventArgs> ShotUpdateDataReceived;

        /// <summary>
        /// Occurs when a ball's detection status has changed.
        /// Subscribed observers will be informed of the ball's status.
        /// </summary>
        event EventHandler<BallStatusEventArgs> BallStatusChanged;

        /// <summary>
        /// The swing detection type used in this swing handler instance.
        /// </summary>
        SwingDetectionType DetectionType { get; }
        
        /// <summary>
        /// Determines whether the swing handler's cameras can allow shots to come through.
        /// </summary>
        bool AllowShots { get; }
        
        /// <summary>
        /// The current calculated camera line centerline offset.
        /// </summary>
        double CurrentCamLineOffset{ get; }

        /// <summary>
        /// The current calculated target line centerline offset.
        /// </summary>
        float CurrentTargetLineOffset { get; }

        /// <summary>
        /// The previous calculated target line centerline offset.
        /// </summary>
        float LastTargetLineOffset { get; }

        /// <summary>
        /// The current calculated ball status.
        /// </summary>
        BallDetectionStatus CurrentBallStatus { get; }

        /// <summary>
        /// Whether both of the swing handler's cameras are available.
        /// </summary>
        bool IsCameraAvailable { get; }

        /// <summary>
        /// Whether the swing handler's cameras are activated in putting mode.
        /// </summary>
        bool IsInIonPuttingMode { get; }

        /// <summary>
        /// Whether the swing handler has available cameras or not.
        /// </summary>
        bool IsInitialized { get; }

        /// <summary>
        /// Whether the swing handler's cameras are currently simulated.
        /// </summary>
        bool IsInSimulationMode { get; }

        /// <summary>
        /// Whether the swing handler is actively looking for balls.
        /// </summary>
        bool IsWaitingForShot { get; }

        /// <summary>
        /// The number of cameras detected on this swing handler.
        /// </summary>
        int NumCameras { get; }

        /// <summary>
        /// The golfer handedness on the Ion.
        /// </summary>
        GolferHandedness GolferHandedness { get; }

        /// <summary>
        /// Initializes the swing handler's cameras.
        /// </summary>
        /// <returns>True if the swing handler initialized successfully, False otherwise.</returns>
        bool Initialize();

        /// <summary>
        /// Alerts the swing handler's cameras that the device will shut down.
        /// Releases unmanaged resources for the swing handler's cameras.
        /// </summary>
        /// <returns>True if the swing handler shutdown successfully, False otherwise.</returns>
        bool Shutdown();

        /// <summary>
        /// Sets the swing handler to begin looking for balls.
        /// </summary>
        /// <returns>True if the swing handler set to true, False otherwise.</returns>
        bool StartLookingForShot();

        /// <summary>
        /// Sets the swing handler to not look for more balls.
        /// </summary>
        /// <returns>True if the swing handler set to false, False otherwise.</returns>
        bool StopLookingForShot();

        /// <summary>
        /// Alerts the swing hanlder's cameras to turn on or off the lights on the ion device.
        /// </summary>
        /// <param name="enabled">True to enale lights, False to disable.</param>
        /// <returns>True if the lights have been enabled/disabled, False otherwise.</returns>
        bool EnableLights(bool enabled);

        /// <summary>
        /// Sets the golfer handedness on the Ions. Likely only applicable in dual ion systems.
        /// </summary>
        /// <param name="golferHandedness">The <see cref="GolferHandedness"/> value.</param>
        void SetGolferHandedness(GolferHandedness golferHandedness);

        /// <summary>
        /// Sets the Ion camera's to putting mode.
        /// </summary>
        /// <param name="enable">True to enable putting mode, False to disable it.</param>
        /// <param name="distanceToPin">The distance between the player to the pin. This will set the camera upgrades up to max resolution to capture more detailed images of the ball in close proximity</param>
        /// <returns>True if putting mode was enabled/disabled, False otherwise.</returns>
        bool SetPuttingMode(bool enable, float distanceToPin, bool forceEnable = false);

        /// <summary>
        /// Alerts the swing handler that a shot was detected.
        /// </summary>
        void ShotDetected(ShotDetectedEvent shotDetectedEvent);

        /// <summary>
        /// Alerts the swing handler that a shot was completed.
        /// </summary>
        string ShotCompleted(ShotCompletedEvent shotCompletedEvent);
        
        /// <summary>
        /// Triggers the swing handler to send empty data instead of actual swing data.
        /// </summary>
        void TriggerEmptyData(ShotDetectedEvent shotDetectedEvent);
        
        /// <summary>
        /// Transmits a simulated swing through the socket.
        /// </summary>
        /// <returns>True if the message send successfully, False otherwise.</returns>
        bool SendSimulationRoutine();
        
        /// <summary>
        /// Resets the swing handler's shot allowance properties.
        /// </summary>
        void ResetShotAllowance();
    }
}
