/*
 * Builds one comma-separated defect record for a Siemens parser file from the properties set on
 * the instance. Each value sits in a fixed column with empty columns between them, so the
 * positions must not change, and the first column holds the version text.
 */
using CsvHelper;
using Torbenia.G3Ls;
using Torbenia.G3Ls.Eol;
using Torbenia.LineScan.LineView.Core.Services;
using Torbenia.LineScan.LineView.Core.TestSteps;
using OxyPlot;
using System;
using System.IO;
using System.IO.Compression;
using Prism.Events;
using Amazon.S3.Model;
using static Torbenia.LineScan.LineView.Core.ViewModels.TrackingGridViewModel;

namespace Torbenia.LineScan.LineView.Core
{
    public class SiemensDataLogger
    {
        public string SerialNumber { get; set; }
        public string DefectType { get; set; }
        public string DefectLabel { get; set; }
        public string RepairStatus { get; set; } = "";
        public string InspectNoteTitle { get; set; } = "";
        public string InspectNote { get; set; } = "";
        public string Inspector { get; set; }
        public bool UseDate { get; set; }

        /// <summary>
        /// Values are inserted without quoting, and null properties become empty: SerialNumber
        /// "SN1" fills the second column. The record ends with a trailing comma.
        /// </summary>
        public string GetString()
        {
            // With UseDate, the current time (HH:mm:ss) and date (MM/dd/yyyy) fill two adjacent
            // columns. Without it both stay empty, so the later columns keep their positions.
            return "Siemens Parser File " +
                   "Version " +
                   "5.0" +
                   "," +
                   SerialNumber +
                   "," +
                   "," +
                   "," +
                   "," +
                   DefectType +
                   "," +
                   DefectLabel +
                   "," +
                   "," +
                   "," +
                   "," +
                   "," +
                   "," +
                   "," +
                   "," +
                   "," +
                   RepairStatus +
                   "," +
                   "," +
                   "," +
                   (UseDate ? DateTime.Now.ToString("HH:mm:ss") + "," : ",") +
                   (UseDate ? DateTime.Now.ToString("MM/dd/yyyy") + "," : ",") +
                   "," +
                   "," +
                   "," +
                   "," +
                   "," +
                   "," +
                   "," +
                   "," +
                   InspectNoteTitle +
                   "," +
                   InspectNote +
                   "," +
                   "," +
                   "," +
                   ",";
        }
    }
}
