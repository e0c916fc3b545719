using Torbenia.G3Ls;

namespace Torbenia.LineScan.LineView.Core.EventArgs
{
    /// <summary>
    /// The calibration that the hub service read, with the plugin's verdict on it.
    /// </summary>
    public class CalibrationDataEventArgs : System.EventArgs
    {
        public CalibrationData CalData { get; }
        public bool IsCalDataValid { get; }

        public CalibrationDataEventArgs(CalibrationData calData, bool isCalDataValid)
        {
            CalData = calData;
            IsCalDataValid = isCalDataValid;
        }
    }

    /// <summary>
    /// What the mat calibration hands to the low level calibration page: the booth and the image.
    /// </summary>
    public class NavigateToLLCParams
    {
        public ISimDimensionState State { get; set; }
        public double ImageWidthInInches { get; set; }
        public double ImageHeightInInches { get; set; }
        public double ImageFloorOffsetInInches { get; set; }
    }
}
