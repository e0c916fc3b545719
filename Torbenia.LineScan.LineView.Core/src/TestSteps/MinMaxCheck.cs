/*
 * Passes a check when the token parses as a double that lies within optional minimum and maximum
 * bounds; a bound that is null is not checked. The parsed value is kept in LastValue, which also
 * updates LastToken. FailReason, the EOL test result, the long description and the CSV row are all
 * built from that value and the bounds. A token that does not parse is logged at debug level and
 * returns false, leaving Status and LastValue unchanged.
 */
using System;
using Torbenia.G3Ls.Eol;
using Google.Protobuf.WellKnownTypes;

namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    public class MinMaxCheck : PassCheck
    {
        public MinMaxCheck(string name, Nullable<double> min, Nullable<double> max, GlobalParseString nameBase,
            GlobalParseString nameSpace, G3lsReportService g3lsReportService, bool passOnInactive = false) :
            base(name, nameBase, nameSpace, passOnInactive, g3lsReportService)
        {
            _min = min;
            _max = max;
        }

        public override string FailReason
        {
            get
            {
                if (Passing)
                {
                    return null;
                }

                // A null bound makes its lifted comparison false, so only a bound that is present
                // can pick a message; for example, min 2, max 5 and value 7 give "Value 7 is
                // greater than max (5)".
                if (LastValue == null)
                {
                    return "No value for key \"" + Name + "\"";
                }
                else if (this.LastValue > this.Max)
                {
                    return $"Value {LastValue} is greater than max ({_max}) for \"{Name}\"";
                }
                else if (this.LastValue < this.Min)
                {
                    return $"Value {LastValue} is less than min ({_min}) for \"{Name}\"";
                }
                else
                {
                    // Reached when the check is not passing but the stored value lies within both
                    // bounds.
                    return "Unknown reason. Error in GUI Code";
                }
            }
        }

        private Nullable<double> _min, _max;

        private Nullable<double> _last_value;

        public Nullable<double> LastValue
        {
            get
            {
                return _last_value;
            }
            private set
            {
                _last_value = value;
                // A null value becomes an empty LastToken.
                LastToken = _last_value.ToString();
            }
        }

        public Nullable<double> Max { get { return _max; } }
        public Nullable<double> Min { get { return _min; } }

        protected override void ResetThis()
        {
            // The value is cleared before the base reset runs.
            LastValue = null;
            base.ResetThis();
        }

        public override bool _internal_CheckToken(string token)
        {
            double val;
            bool pass = true;

            try
            {
                // double.Parse uses the current culture, and a parse failure jumps to the catch
                // block before any state changes.
                val = double.Parse(token);
                // Each bound narrows the result independently; for example, token "4.5" with min 2
                // and max 5 passes both, while "1" fails the minimum.
                if (_min != null)
                {
                    pass &= val >= _min;
                }
                if (_max != null)
                {
                    pass &= val <= _max;
                }
                LastValue = val;
                Status = (pass) ? TestStatus.Passed : TestStatus.Failed;
                return pass;
            }
            catch (Exception e)
            {
                Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.GENERAL,
                    $"Exception when parsing token: {e.Message}");
                return false;
            }
        }

        protected override EolTestResult TestResult()
        {
            EolTestResult result = new EolTestResult();
            // Only the bounds that exist are set, so a missing bound stays unset in the result.
            if (Min != null)
            {
                result.Min = new Value();
                result.Min.NumberValue = (double) Min;
            }

            if (Max != null)
            {
                result.Max = new Value();
                result.Max.NumberValue = (double) Max;
            }

            result.UsesRangeCheck = false;

            if (LastValue != null)
            {
                result.Result = new Value();
                result.Result.NumberValue = (double) LastValue;
            }

            return result;
        }

        /// <summary>
        /// Required is shown as the inverse of the pass-on-inactive flag.
        /// </summary>
        public override GlobalParseString LongDescription =>
            (GlobalParseString)$"Value: {LastValue}\nMin: {_min}\nMax: {_max}\nRequired: {!_pass_on_inactive}";

        public override string ToString()
        {
            return (string)LongDescription;
        }

        public override string ToCSV()
        {
            GlobalParseString serialNumber;
            // Takes the serial number from the "HubSerialNumber" global value, or leaves that
            // field empty when it is absent.
            if (!Settings.GlobalValues.TryGetValue("HubSerialNumber", out serialNumber))
            {
                serialNumber = new GlobalParseString("");
            }

            // Any status other than Passed prints FAIL; null values and bounds print as empty
            // fields, and three empty columns end the row.
            return $"{serialNumber},{StepID},{Name},{(Status == TestStatus.Passed ? "PASS" : "FAIL")},{LastValue},MINMAX,{_min},{_max},,,";
        }
    }
}
