/*
 * WPF binding converter between a double source and text. Convert returns the value's string form,
 * ConvertBack parses text back to a double, and both catch exceptions so bad input yields a
 * fallback value instead of a binding error.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Data;

namespace Torbenia.LineScan.LineView.Core
{
    public class DoubleToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string output = "";
            try
            {
                if (targetType != typeof(string))
                {
                    throw new InvalidOperationException("The target must be a string");
                }
                // A null value throws here and, like a non-string target, lands in the catch, so
                // the caller gets the empty string.
                output = value.ToString();
                output = (output == "" ? "0.0" : output);
            }
            catch
            {
            }
            return output;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double output = 0;
            try
            {
                // Text that is not a number leaves 0, and a non-string value fails the cast, is
                // traced and also yields 0.
                double.TryParse((string)value, out output);
            }
            catch
            {
                Trace.WriteLine("catch ConvertBack in DoubleToStringConverter");
            }
            return output;
        }
    }
}
