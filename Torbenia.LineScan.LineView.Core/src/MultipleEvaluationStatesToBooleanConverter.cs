/*
 * One-way binding converter that reports whether an EvaluationState value equals any of several
 * states named in a semicolon-separated converter parameter. It returns true on the first match
 * and false otherwise.
 */
using Torbenia.LineScan.LineView.Core.TestSteps;
using Torbenia.LineScan.LineView.Core.ViewModels;
using System;
using System.Windows;
using System.Windows.Data;
using static Torbenia.LineScan.LineView.Core.ViewModels.TrackingGridViewModel;

namespace Torbenia.LineScan.LineView.Core
{
    public class MultipleEvaluationStatesToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter_s, System.Globalization.CultureInfo culture)
        {
            // Each token goes through Enum.TryParse, which here is case-sensitive and also accepts
            // numeric values. A token that fails to parse is skipped, and a value that is not an
            // EvaluationState never matches.
            foreach (var parameter in parameter_s.ToString().Split(';'))
            {
                if (value is EvaluationState)
                {
                    EvaluationState state = (EvaluationState)value;

                    if (parameter != null)
                    {
                        if (Enum.TryParse(parameter, out EvaluationState toCompare) && state == toCompare)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("MultipleEvaluationStatesToBooleanConverter is a OneWay converter.");
        }
    }
}
