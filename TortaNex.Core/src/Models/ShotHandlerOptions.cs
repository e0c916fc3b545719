using TortaNex.Core.Interfaces;
using System.Reflection;

namespace TortaNex.Core.Models
{
    /// IMPORTANT!!! For anyone making new classes that derive from IShotHandlerOptions,
    /// You MUST override the UpdateFromExisting method to ensure that the combining of default
    /// and inputted options is occuring correctly. See ShotHandlerOptions for an example
    public class ShotHandlerOptions : IShotHandlerOptions
    {
        /// <summary>
        /// Non-nullable members are never null once boxed, so UpdateFromExisting always copies
        /// them, default values included.
        /// </summary>
        public ShotDetectionType ShotDetectionType { get; set; } = ShotDetectionType.Default;
        public bool? ThrottleShotDetection { get; set; }
        public bool? SwingHandlerShotsAllowedRequired { get; set; }
        public float? ShotDetectionThrottleInSeconds { get; set; }
        public int? ShotDetectionTimeoutInMilliseconds { get; set; }
        public float? TrackedObjectSizeInInches { get; set; }
        public float? DistanceFromTeeToScreenInInches { get; set; }
        public float? TrackingWidthInInches { get; set; }
        public float? XPlaneCoordinateOverride { get; set; }
        public float? TrackingPlaneSpacingInInches { get; set; }
        public float? LaunchAngleModifier { get; set; }
        public GameType? GameType { get; set; }
        public string HandlerEndpoint { get; set; }
        public bool IsHardwareSimulationMode { get; set; }

        // Default values would otherwise be replaced by nulls, so only non-null values are copied over.
        public void UpdateFromExisting(IShotHandlerOptions options)
        {
            if (options != null)
            {
                // Every public property on the source's runtime type must also exist here, or
                // targetProperty is null and the CanWrite check throws. Each value must also be
                // assignable to the target property, or SetValue throws.
                var properties = options.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (PropertyInfo property in properties)
                {
                    PropertyInfo targetProperty = GetType().GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance);
                    if (targetProperty.CanWrite && property.CanRead)
                    {
                        var value = property.GetValue(options);
                        // Skipping nulls keeps this object's own value wherever the source left an
                        // option unset.
                        if (value != null)
                        {
                            targetProperty.SetValue(this, value);
                        }
                    }
                }
            }
        }
    }
}
