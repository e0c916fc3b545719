/*
 * UI-bindable set of simulated-shot inputs that raises PropertyChanged only when a stored value
 * actually changes. The four numeric setters floor their input, so stored values are always whole
 * numbers. IncrementOption and DecrementOption compute a stepped value, clamp it on one side to
 * the ±100 bounds and write it back through the public setter by reflection, so flooring and
 * change notification still apply. The Modifier properties scale a value by MaxInputValue for
 * consumers that want a fraction.
 */
using TortaNex.Core.Interfaces;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace TortaNex.Core.Models
{
    /// <summary>
    /// A user-friendly class intended to be displayed and updated by a UI for testing purposes with a simulated shot data
    /// </summary>
    public class FakeShotRequestOptions : INotifyPropertyChanged, IFakeShotRequestOptions
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Upper clamp for IncrementOption and divisor for the Modifier properties. MinInputValue
        /// is the lower clamp for DecrementOption. Setting a property directly does not clamp.
        /// </summary>
        public const int MaxInputValue = 100;
        public const int MinInputValue = -100;

        /// <summary>
        /// Backing fields start at 0, and at the default GolfClubType value for the club.
        /// </summary>
        private GolfClubType _clubType;
        private double _ballDirection;
        private double _ballSpeed;
        private double _launchAngle;
        private double _sideSpin;

        public GolfClubType ClubType
        {
            get => _clubType;
            set
            {
                var newValue = value;
                var oldValue = _clubType;
                // The field is assigned before the event fires, so listeners reading the property
                // see the new value. Assigning the current value raises nothing.
                _clubType = newValue;
                if (oldValue != newValue)
                {
                    NotifyPropertyChanged(nameof(ClubType));
                }
            }
        }

        public double BallDirection
        {
            get => _ballDirection;
            set
            {
                // This floors to a whole number: 12.7 becomes 12 and −12.3 becomes
                // −13.
                var newValue = Math.Floor(value);
                var oldValue = _ballDirection;
                _ballDirection = newValue;
                // The comparison is made after flooring: setting 12.4 and then 12.9 stores 12 both
                // times and notifies only once.
                if (oldValue != newValue)
                {
                    NotifyPropertyChanged(nameof(BallDirection));
                }
            }
        }

        /// <summary>
        /// For example, a BallDirection of 25 gives 0.25 and -100 gives -1.0. Because direct
        /// assignment is not clamped, a value of 150 gives 1.5.
        /// </summary>
        public double BallDirectionModifier => BallDirection / MaxInputValue;

        public double BallSpeed
        {
            get => _ballSpeed;
            set
            {
                // Same flooring and change check as BallDirection.
                var newValue = Math.Floor(value);
                var oldValue = _ballSpeed;
                _ballSpeed = newValue;
                if (oldValue != newValue)
                {
                    NotifyPropertyChanged(nameof(BallSpeed));
                }
            }
        }

        public double BallSpeedModifier => BallSpeed / MaxInputValue;

        public double LaunchAngle
        {
            get => _launchAngle;
            set
            {
                var newValue = Math.Floor(value);
                var oldValue = _launchAngle;
                _launchAngle = newValue;
                if (oldValue != newValue)
                {
                    NotifyPropertyChanged(nameof(LaunchAngle));
                }
            }
        }

        public double LaunchAngleModifier => LaunchAngle / MaxInputValue;

        public double SideSpin
        {
            get => _sideSpin;
            set
            {
                var newValue = Math.Floor(value);
                var oldValue = _sideSpin;
                _sideSpin = newValue;
                if (oldValue != newValue)
                {
                    NotifyPropertyChanged(nameof(SideSpin));
                }
            }
        }

        /// <summary>
        /// An unknown name throws ArgumentException from the switch before any property is written.
        /// </summary>
        public void IncrementOption(string name, double incrementAmount = 1)
        {
            var newValue = name switch
            {
                nameof(BallDirection) => BallDirection + incrementAmount,
                nameof(BallSpeed) => BallSpeed + incrementAmount,
                nameof(LaunchAngle) => LaunchAngle + incrementAmount,
                nameof(SideSpin) => SideSpin + incrementAmount,
                _ => throw new ArgumentException($"{name} is not a valid option name")
            };
            // Only the upper bound is enforced here. For example, BallSpeed 98 plus 5 gives 103,
            // which is written as 100. Fractional steps pass through the setter's floor, so 10
            // plus 0.5 gives 10.5, which is stored as 10 and leaves the value unchanged.
            if (newValue > MaxInputValue)
            {
                // Reflection goes through the public setter, so flooring and PropertyChanged still
                // apply.
                GetType().GetProperty(name).SetValue(this, MaxInputValue);
            }
            else
            {
                GetType().GetProperty(name).SetValue(this, newValue);
            }
        }

        public void DecrementOption(string name, double decrementAmount = 1)
        {
            var newValue = name switch
            {
                nameof(BallDirection) => BallDirection - decrementAmount,
                nameof(BallSpeed) => BallSpeed - decrementAmount,
                nameof(LaunchAngle) => LaunchAngle - decrementAmount,
                nameof(SideSpin) => SideSpin - decrementAmount,
                _ => throw new ArgumentException($"{name} is not a valid option name")
            };
            // Only the lower bound is enforced here. For example, -98 minus 5 gives -103, which is
            // written as -100. Flooring makes fractional steps move downward: 10 minus 0.5 gives
            // 9.5, which is stored as 9.
            if (newValue < MinInputValue)
            {
                GetType().GetProperty(name).SetValue(this, MinInputValue);
            }
            else
            {
                GetType().GetProperty(name).SetValue(this, newValue);
            }
        }

        /// <summary>
        /// Callers pass nameof explicitly, so CallerMemberName only supplies the default. With no
        /// subscribers the null-conditional makes this a no-op.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Unlike the other options, this is not floored, clamped or announced through
        /// PropertyChanged.
        /// </summary>
        public double? SystoolXOffset { get; set; }
    }
}
