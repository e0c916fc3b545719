/*
 * Reads an instruction file's whole contents as one string, and throws a plain Exception naming
 * the path when the file does not exist.
 */
using System;
using System.IO;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign
{
    public class InstructionParser
    {
        public static string ParseInstructionFile(string fileName)
        {
            if (!File.Exists(fileName))
                throw new Exception("Failed to file file " + fileName + " - not parsing instructions");

            return File.ReadAllText(fileName);
        }
    }
}
