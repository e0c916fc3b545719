/*
 * Declares the Prism event types that modules use to exchange messages. Each class is an empty
 * subclass of PubSubEvent, so the type alone names the channel and its type argument fixes the
 * payload. A sender calls IEventAggregator.GetEvent<T>().Publish, and every subscriber to that
 * same T is called. Classes that derive from plain PubSubEvent carry no payload and act as bare
 * signals.
 */
using System;
using Prism.Events;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core.EventArgs;
using Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views.RestoreCalibration;

namespace Torbenia.LineScan.LineView.Core.Events
{
    // The Prism events that the parts publish and subscribe, with the payloads their callers pass.
    public class GrpcConnectionChangedEvent : PubSubEvent<bool> { }
    /// <summary>
    /// The payload is a Tuple, so subscribers read the module request as Item1 and the flag as
    /// Item2.
    /// </summary>
    public class ModuleLoopingRequestEvent : PubSubEvent<Tuple<G3lsHubGrpcClientService.ModuleRequestToLoop, bool>> { }
    public class G3lsRawDataEvent : PubSubEvent<G3lsRawData> { }
    public class UpdateMissingPcCalFileEvent : PubSubEvent { }
    public class ShotLogEvent : PubSubEvent<ShotLog> { }
    public class StopTestsEvent : PubSubEvent { }
    public class CancelTestsEvent : PubSubEvent { }
    public class HubFunctionalPageScrollEvent : PubSubEvent<double> { }
    public class FullScreenRequestEvent : PubSubEvent<bool> { }
    public class UpdateManufacturingInfoEvent : PubSubEvent { }
    public class CalAndAlignOverviewStepperContinueEvent : PubSubEvent { }
    public class CalAndAlignOverviewStepperBackEvent : PubSubEvent { }
    public class ExitToRootCalibration : PubSubEvent { }
    public class SwupdateInitiatedEvent : PubSubEvent { }
    public class RequestSwuUpdateEvent : PubSubEvent { }
    public class NavigateToSerialControlsEvent : PubSubEvent { }
    public class NavigateToCalibrationEditorEvent : PubSubEvent { }
    /// <summary>
    /// Continue and back are separate event types with the same CameraSelection payload, so a
    /// subscriber to one never receives the other.
    /// </summary>
    public class SingleCameraAlignStepperContinueEvent : PubSubEvent<CameraSelection> { }
    public class SingleCameraAlignStepperBackEvent : PubSubEvent<CameraSelection> { }
    public class ClearReplacementCameraDataRequestedEvent : PubSubEvent<CameraSelection> { }
    public class NewReplacementCameraDataRequestedEvent : PubSubEvent<ReplacementCameraData> { }
    public class NewPreCalibrationDataReadyForSteps : PubSubEvent<PreCalibrationData> { }
    public class NewInitialCalibrationDataReadyForSteps : PubSubEvent<G3LSCalibration.InitialCalibrationData> { }
    public class SelectedBackupCalibrationChangedEvent : PubSubEvent<BackupCalibrationInfo> { }
    public class SubmitBackupCalibrationEvent : PubSubEvent<BackupCalibrationInfo> { }
    public class FinalAlignmentMiddlePixelEvent : PubSubEvent<G3LSAlignment.FinalCameraAlignEventMessage> { }
    public class NavigateToLowLevelCalEvent : PubSubEvent<NavigateToLLCParams> { }
    /// <summary>
    /// AwsService.ConnectToAwsServicesAsync publishes this with its Authenticated value after every
    /// connection attempt, whether the attempt succeeded or failed.
    /// </summary>
    public class AwsConnectionChangedEvent : PubSubEvent<bool> { }
    public class AwsUploadRunningEvent : PubSubEvent<bool> { }
}
