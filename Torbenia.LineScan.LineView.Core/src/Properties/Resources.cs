using System.IO;

namespace Torbenia.LineScan.LineView.Core.Properties
{
    /// <summary>
    /// Files the library ships as embedded resources.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Template CAMERAS_G3LS.CAL (the sections and keys G3LSCalibration.SaveCalToIniFile fills).
        /// </summary>
        internal static byte[] g3ls_demo_cal
        {
            get
            {
                using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("g3ls_demo_cal.CAL"))
                using (MemoryStream memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }
        }
    }
}
