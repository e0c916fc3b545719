/*
 * Bundles one tracking command with the arguments it may need. TrackingCommand selects the
 * command. Each other top-level property is a slot for the arguments of one kind of command and
 * stays null unless assigned. Nothing here checks that the filled slot matches the selected
 * command, so the receiver must read the slot that belongs to the command.
 */
using System.Collections.Generic;

namespace TortaNex.Core.Models
{
    public class TrackingCommandRequestParams
    {
        /// <summary>
        /// Arguments for initialization: the list of tracking components to use, together with the
        /// shot handler options and swing handler options they start with.
        /// </summary>
        public class InitializeTrackingCommandArgs
        {
            public List<TrackingSystemComponent> TrackingSystemComponents { get; set; }
            public ShotHandlerOptions ShotHandlerOptions { get; set; }
            public SwingHandlerOptions SwingHandlerOptions { get; set; }
        }

        public class SetPlayerHandednessCommandArgs
        {
            public GolferHandedness GolferHandedness { get; set; }
        }

        public class SimulateShotCommandArgs
        {
            public float Speed { get; set; }
            public float LaunchAngle { get; set; }
            public float LaunchDirection { get; set; }
            public float SideSpin { get; set; }
            public float SysToolXOffset { get; set; }
            public float BallDirection { get; set; }
            public GolfClubType GolfClubType { get; set; }
        }

        public class SendSimulationRoutineCommandArgs
        {
            public bool SkipShotCompleteMessage { get; set; }
        }

        /// <summary>
        /// DistanceToPin and IsForceIonPutting travel with the on/off switch, so a single request
        /// both toggles putting mode and configures it.
        /// </summary>
        public class SetPuttingModeCommandArgs
        {
            public bool IsPuttingModeEnabled { get; set; }
            public float DistanceToPin { get; set; }
            public bool IsForceIonPutting { get; set; }
        }

        public class SetChippingModeCommandArgs
        {
            public bool IsChippingModeEnabled { get; set; }
        }

        public class SetClubCommandArgs
        {
            public GolfClubType GolfClubType { get; set; }
        }

        /// <summary>
        /// Selects which command this request is for, and therefore which of the argument slots
        /// below is relevant.
        /// </summary>
        public TrackingCommand TrackingCommand { get; set; }
        public InitializeTrackingCommandArgs InitializeTrackingArgs { get; set; }
        public SetPlayerHandednessCommandArgs SetPlayerHandednessArgs { get; set; }
        public NewFakeShotRequestOptions SimulateShotArgs { get; set; }
        public SetPuttingModeCommandArgs SetPuttingModeArgs { get; set; }
        public SetChippingModeCommandArgs SetChippingModeArgs { get; set; }
        public SetClubCommandArgs SetClubArgs { get; set; }
        public SendSimulationRoutineCommandArgs SendSimulationRoutineArgs { get; set; }
    }
}
