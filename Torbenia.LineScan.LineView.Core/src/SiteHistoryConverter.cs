/*
 * Binding converter that turns a DateTime into unrounded text saying how long ago it was, in
 * months of 30 days, in days, or in hours.
 */
using System;
using System.Windows.Data;

namespace Torbenia.LineScan.LineView.Core
{
    public class SiteHistoryConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // * Set time diff for eval
            TimeSpan time = TimeSpan.Zero;
            if (value is DateTime)
            {
                time = DateTime.Now - (DateTime)value;
            }

            // * set string how long ago in hours, days, or months
            string outputTime = "0";
            // Thresholds are checked from the largest down: 45 days gives "1.5 months", 36 hours
            // gives "1.5 days" and 90 minutes gives "1.5 hours". A non-DateTime value stays at
            // zero and gives "0 hours", and a future time gives negative hours.
            if (time >= TimeSpan.FromDays(30))
            {
                outputTime = String.Format("{0} {1}", time.TotalDays / 30, "months");
            }
            else if (time >= TimeSpan.FromDays(1))
            {
                outputTime = String.Format("{0} {1}", time.TotalDays, "days");
            }
            else
            {
                outputTime = String.Format("{0} {1}", time.TotalHours, "hours");
            }

            return outputTime;
        }


        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
