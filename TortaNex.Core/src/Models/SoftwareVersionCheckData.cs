/*
 * Holds a product name with its minimum and current version strings; no version comparison happens
 * here.
 */
namespace TortaNex.Core.Models
{
    public class SoftwareVersionCheckData
    {
        public string Product { get; set; }
        public string MinimumVersion { get; set; }
        public string CurrentVersion { get; set; }

        public SoftwareVersionCheckData() { }
    }
}
