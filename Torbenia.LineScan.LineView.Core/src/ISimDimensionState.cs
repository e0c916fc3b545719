namespace Torbenia.LineScan.LineView.Core
{
    /// <summary>
    /// The booth dimensions (inches) that the mat calibration steps share.
    /// </summary>
    public interface ISimDimensionState
    {
        double BoothWidth { get; set; }
        double BoothHeight { get; set; }
        double GimbalRecessDepth { get; set; }
        double P1P2Distance { get; set; }
        double P2P3Distance { get; set; }
    }
}
