/*
 * Binding converter that maps a TestStatus to a background brush: yellow while running, red for
 * failed, green for passed, magenta for skipped and gray for any other status. Input that is not a
 * TestStatus leaves the target untouched.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Torbenia.LineScan.LineView.Core.TestSteps;

namespace Torbenia.LineScan.LineView.Core
{
    public class StatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is TestStatus && value != null)
            {
                var status = (TestStatus)System.Convert.ToInt32(value);
                // A new brush is created on every call, so its Opacity can be set here. The four
                // named states use 0.7 and the gray default uses 0.8.
                Brush brush = null;
                
                switch (status)
                {
                    case TestStatus.Running:
                        brush = new SolidColorBrush(Colors.Yellow);
                        brush.Opacity = 0.7;
                        break;
                        
                    case TestStatus.Failed:
                        brush = new SolidColorBrush(Colors.Red);
                        brush.Opacity = 0.7;
                        break;
                        
                    case TestStatus.Passed:
                        brush = new SolidColorBrush(Colors.Green);
                        brush.Opacity = 0.7;
                        break;
                        
                    case TestStatus.Skipped:
                        brush = new SolidColorBrush(Colors.Magenta);
                        brush.Opacity = 0.7;
                        break;
                        
                    default:
                        brush = new SolidColorBrush(Colors.Gray);
                        brush.Opacity = 0.8;
                        break;
                }

                return brush;
            }
            else
            {
                // Binding.DoNothing makes WPF keep the target's current value instead of clearing
                // it, as happens for a null value.
                return Binding.DoNothing;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

    }
}
