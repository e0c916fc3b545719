using System.Text;

namespace Torbenia.LineScan.LineView.Modules.PreCalibration.Properties
{
    /// <summary>
    /// The template .CAL file that SaveCameraReplacementAsIni fills in: the two sections it writes.
    /// </summary>
    internal static class Resources
    {
        internal static byte[] g3ls_default_cam_replacement => Encoding.ASCII.GetBytes(
            "[Camera_Cal_Data]\r\npoints=0\r\n\r\n[Camera_Board_Info]\r\nserial_number=\r\n");
    }
}
