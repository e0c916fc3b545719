namespace TortaNex.Core.Models
{
    /// <summary>
    /// Holds the different types of commands the shot detector can fire
    /// </summary>
    public enum TrackingCommand
    {
        /// <summary>
        /// Values are implicit ordinals, so inserting a command shifts the number of every later
        /// one.
        /// </summary>
        Initialize,
        Shutdown,
        StartTracking,
        SetPlayerHandedness,
        SetPuttingMode,
        EnableSwingLights,
        DisableSwingLights,
        GetSimConfig,
        SendSimulationRoutine,
        SetSimulationMode,
        SimulateShot,
        SetClub,
        SetChippingMode,
        FakeInitialize
    }
}
