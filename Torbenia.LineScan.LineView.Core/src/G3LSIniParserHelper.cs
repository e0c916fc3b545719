/*
 * Converts raw INI value strings into typed settings, falling back to the caller's default when
 * the key was absent and came through as null. Each method takes the looked-up string and a
 * default, returns the default on null, and otherwise parses the text. A value that is present but
 * malformed throws the parse exception to the caller instead of falling back. Booleans are stored
 * as integers here, so any nonzero number means true.
 */
using IniParser;
using IniParser.Exceptions;
using IniParser.Model;
using System.Globalization;
using System.Windows;

namespace Torbenia.LineScan.LineView.Core
{
    public static class G3LSIniParserHelper
    { 
        //==========
        public static int ParseInt(string iniParsedData, int defaultIntValue)
        {
            int iniParsedDataInt = 0;
            if (iniParsedData == null)
            {
                iniParsedDataInt = defaultIntValue;
            }
            else
            {
                // int.Parse uses the current culture and allows surrounding whitespace; an empty
                // string is not null, so it throws FormatException instead of giving the default.
                iniParsedDataInt = int.Parse(iniParsedData);
            }

            return (iniParsedDataInt);
        }

        //==========
        public static uint ParseUint(string iniParsedData, uint defaultUintValue)
        {
            uint iniParsedDataUint = 0;
            if (iniParsedData == null)
            {
                iniParsedDataUint = defaultUintValue;
            }
            else
            {
                iniParsedDataUint = uint.Parse(iniParsedData);
            }

            return (iniParsedDataUint);
        }

        //==========
        public static bool ParseBool(string iniParsedData, bool defaultBoolValue)
        {
            bool iniParsedDataBool = false;
            if (iniParsedData == null)
            {
                iniParsedDataBool = defaultBoolValue;
            }
            else
            {
                // "1" or "-3" give true and "0" gives false; text such as "True" is not an
                // integer, so int.Parse throws.
                iniParsedDataBool = int.Parse(iniParsedData) != 0;
            }

            return (iniParsedDataBool);
        }

        //==========
        public static double ParseDouble(string iniParsedData, double defaultDoubleValue)
        {
            double iniParsedDataDouble = 0;
            if (iniParsedData == null)
            {
                iniParsedDataDouble = defaultDoubleValue;
            }
            else
            {
                // Values are parsed with the invariant culture, so "0.60" reads the same on every
                // system regardless of its decimal separator.
                iniParsedDataDouble = double.Parse(iniParsedData, CultureInfo.InvariantCulture);
            }

            return (iniParsedDataDouble);
        }

        //==========
        public static string ParseString(string iniParsedData, string defaultStringValue)
        {
            string iniParsedDataString = "";
            if (iniParsedData == null)
            {
                iniParsedDataString = defaultStringValue;
            }
            else
            {
                // An empty string is returned as it is; only null is replaced by the default.
                iniParsedDataString = iniParsedData;
            }

            return (iniParsedDataString);
        }
    }
}
