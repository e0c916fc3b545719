/*
 * Holds the current state of the tracking system: its status, the golfer's handedness, the club
 * type, and the putting and chipping flags.
 */
namespace TortaNex.Core.Models
{
    public class TrackingSystemState
    {
        public enum Status
        {
            Offline,
            Initializing,
            Initialized
        }

        /// <summary>
        /// Starts Offline with handedness and club Unknown and both flags off, which is the state
        /// before any initialization.
        /// </summary>
        public TrackingSystemState()
        {
            State = Status.Offline;

            Handedness = GolferHandedness.Unknown;
            ClubType = GolfClubType.Unknown;
            IonPutting = false;
            Chipping = false;
        }

        public Status State { get; set; }
        public GolferHandedness Handedness { get; set; }
        public GolfClubType ClubType { get; set; }
        public bool IonPutting { get; set; }
        public bool Chipping { get; set; }
    }
}
