/*
 * Swing handling options whose nullable members stand for "not set". UpdateFromExisting merges
 * them in from another instance.
 */
using TortaNex.Core.Interfaces;
using System.Linq;
using System.Reflection;

namespace TortaNex.Core.Models
{
    public class SwingHandlerOptions : ISwingHandlerOptions
    {
        public SwingDetectionType SwingDetectionType { get; set; } = SwingDetectionType.Default;
        public string DeviceName { get; set; }
        public double? CenterlineOffset { get; set; }
        public PuttingMode? PuttingMode { get; set; }
        public double? PuttingAutoDistance { get; set; }
        public int? SwingAnalysisTimeToWaitInMilliseconds { get; set; }
        public bool IsHardwareSimulationMode { get; set; } = false;

        /// <summary>
        /// Uses reflection over the source's runtime type to copy each readable public property
        /// with a non-null value onto the writable property of the same name. A null options
        /// argument changes nothing. A null nullable value leaves the current value in place, while
        /// non-nullable values such as IsHardwareSimulationMode are always copied, even when false.
        /// For example, a source with PuttingMode null and CenterlineOffset 1.5 sets
        /// CenterlineOffset to 1.5 and keeps the existing PuttingMode.
        /// </summary>
        public void UpdateFromExisting(ISwingHandlerOptions options)
        {
            if (options != null)
            {
                // loop through public properties and update the writable ones from passed in object
                var properties = options.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

                foreach (var prop in properties)
                {
                    var targetProperty = this.GetType().GetProperty(prop.Name, BindingFlags.Public | BindingFlags.Instance);
                    if (targetProperty.CanWrite && prop.CanRead)
                    {
                        var val = prop.GetValue(options);
                        if (val != null)
                        {
                            targetProperty.SetValue(this, val);
                        }
                    }
                }
            }
        }
    }
}
