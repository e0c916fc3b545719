/*
 * Holds hub system information. G3lsHubSystemInfo builds a text summary from an MP ID line plus
 * radar board and software strings, and it carries two G3lsHubBoardInfo records whose properties
 * are all private, so only that class can set or read them.
 */
using Torbenia.G3Ls;
using System;

namespace TORBENIA.Torbenia.EolGui
{
    public class G3lsHubBoardInfo
    {
        private string Name { get; set; }
        private string Version { get; set; }
        private string ECOs { get; set; }
        private string SerialNumber { get; set; }
        private DateTime ManufacturedDate { get; set; }
        private string LotNumber { get; set; }
    }

    public class G3lsHubSystemInfo
    {
        public override string ToString()
        {
            // Concatenated with no separator except the \r that ends the MP ID line; a null radar
            // string adds nothing.
            return MpBoardInfoString + MpSoftwareInfoString + RadarBoardInfo + RadarSoftwareInfo;
        }
        public string MpBoardInfoString => "MP ID: " + MpId + "\r";
        public string MpId { get; set; }

        public string MpSoftwareInfoString { get => ""; }
        public string RadarBoardInfo { get; set; }
        public string RadarSoftwareInfo { get; set; }

        public G3lsHubBoardInfo RadarDigitalBoardInfo { get; set; }
        public G3lsHubBoardInfo RadarAnalogBoardInfo { get; set; }
        public G3lsHubSystemInfo()
        {
            // The MP ID defaults to unknown, so ToString gives a readable line before an ID is
            // set.
            MpId = "unknown";
        }
    }
}
