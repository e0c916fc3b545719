/*
 * WPF binding converter between an int source and text. Convert returns the value's string form,
 * ConvertBack parses text to an int, and both catch exceptions so bad input falls back to a
 * default.
 */
using System;
using System.Windows.Data;
using System.Diagnostics;

namespace Torbenia.LineScan.LineView.Core
{
    public class IntToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string output = "";
            try
            {
                if (targetType != typeof(string))
                {
                    throw new InvalidOperationException("The target must be a string");
                }
                // A null value or a non-string target ends in the catch, which leaves the empty
                // string.
                output = value.ToString();
                output = (output == "" ? "0" : output);
            }
            catch
            {
            }
            return output;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int output = 0;
            try
            {
                // Unparsable text such as "12.5" leaves 0, and a non-string value fails the cast,
                // is traced and also yields 0.
                int.TryParse((string)value, out output);
            }
            catch
            {
                Trace.WriteLine("catch ConvertBack in IntToStringConverter");
            }
            return output;
        }
    }
}
