using TortaNex.Core.Interfaces;
using System.Collections.Generic;
using System.Reflection;

namespace TortaNex.Core.Models
{
    /// IMPORTANT!!! For anyone making new classes that derive from IShotHandlerOptions,
    /// You MUST override the UpdateFromExisting method to ensure that the combining of default
    /// and inputted options is occuring correctly. See ShotHandlerOptions for an example
    public class SwingHandlerOptions : IShotHandlerOptions
    {
        /// <summary>
        /// These defaults are copied over whenever the source is one of this class, because
        /// non-nullable values are never skipped as null.
        /// </summary>
        public ShotDetectionType ShotDetectionType { get; set; } = ShotDetectionType.SwingDetection;
        public SwingDetectionType SwingDetectionType { get; set; } = SwingDetectionType.BagMovement;
        public List<string> SwingHandlerEndpoints { get; set; }

        // Default values would otherwise be replaced by nulls, so only non-null values are copied over.
        public void UpdateFromExisting(IShotHandlerOptions options)
        {
            if (options != null)
            {
                var properties = options.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
                foreach (PropertyInfo property in properties)
                {
                    // Same rule as ShotHandlerOptions: every source property needs a namesake
                    // here, or targetProperty is null and the CanWrite check throws.
                    PropertyInfo targetProperty = GetType().GetProperty(property.Name, BindingFlags.Public | BindingFlags.Instance);
                    if (targetProperty.CanWrite && property.CanRead)
                    {
                        // NOTE: instantiated options could be null
                        var value = property.GetValue(options);
                        if (value != null)
                        {
                            // The endpoint list is assigned by reference, so both objects then
                            // share one list.
                            targetProperty.SetValue(this, value);
                        }
                    }
                }
            }
        }
    }
}
