namespace Torbenia.LineScan.LineView.Modules.ProfileViewer
{
    /// <summary>
    /// Frame metadata decoded from bytes 2000..2031 of a ring-buffer line (see FromBytes).
    /// </summary>
    public class FrameMetaData
    {
        public uint FrameNumber { get; set; }
        public uint TriggerFrame { get; set; }
        public uint StartPixel { get; set; }
        public uint StopPixel { get; set; }
        public uint LongestRun { get; set; }
        public uint PixelsSet { get; set; }
        public uint Config { get; set; }
        public uint FirstActiveFrame { get; set; }
    }
}
