/*
 * One-way binding converter that shows an element when an EvaluationState value equals any of the
 * states listed in a semicolon-separated parameter. It returns Visible on the first match and
 * Collapsed otherwise, so a hidden element takes no layout space.
 */
using Torbenia.LineScan.LineView.Core.TestSteps;
using Torbenia.LineScan.LineView.Core.ViewModels;
using System;
using System.Windows;
using System.Windows.Data;
using static Torbenia.LineScan.LineView.Core.ViewModels.TrackingGridViewModel;

namespace Torbenia.LineScan.LineView.Core
{
    public class MultipleEvaluationStatesToVisibilityConverter : IValueConverter
	{
        public object Convert(object value, Type targetType, object parameter_s, System.Globalization.CultureInfo culture)
        {
            // Tokens go through Enum.TryParse, which is case-sensitive here and also accepts
            // numeric values. A token that fails to parse is skipped, and a value that is not an
            // EvaluationState always ends in Collapsed.
            foreach (var parameter in parameter_s.ToString().Split(';'))
            {
                if (value is  EvaluationState)
                {
                    EvaluationState state = (EvaluationState)value;

                    if (parameter != null)
                    {
                        if ( Enum.TryParse(parameter, out EvaluationState toCompare) && state == toCompare)
                        {
                            return Visibility.Visible;
                        }
                    }
                }
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("MultipleEvaluationStatesToVisibilityConverter is a OneWay converter.");
        }
    }
}
