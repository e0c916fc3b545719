/*
 * Checks one boolean token against an expected value. _internal_CheckToken parses the token,
 * stores it in LastValue and sets Status. FailReason, TestResult and LongDescription all read
 * LastValue, and ResetThis clears it before the next run.
 */
using Torbenia.G3Ls.Eol;
using Google.Protobuf.WellKnownTypes;
using Prism.Events;
using System;

namespace Torbenia.LineScan.LineView.Core.TestSteps
{
    public class BooleanCheck : PassCheck
    {
        private bool _expected;
        private bool? _last_value = null;

        public BooleanCheck(string name, GlobalParseString nameBase, GlobalParseString nameSpace, bool expectedValue, bool passOnInactive, G3lsReportService g3lsReportService)
            : base(name, nameBase, nameSpace, passOnInactive, g3lsReportService)
        {
            _expected = expectedValue;
        }

        public bool Expected { get => _expected; }

        public override string FailReason
        {
            get
            {
                if (Passing)
                {
                    return null;
                }

                // A missing value is reported before a mismatch, so a token that never arrived or
                // never parsed reads as a missing key.
                if (LastValue == null)
                {
                    return "No value for key \"" + Name + "\"";
                }

                if (LastValue != Expected)
                {
                    return $"Got: {LastValue}, Expected: {Expected}";
                }

                return "Unknown fail reason, error in GUI Code";
            }
        }

        public bool? LastValue
        {
            get => _last_value;
            private set
            {
                _last_value = value;
                // Every change, including the reset to null, also updates the base class's
                // LastToken.
                LastToken = _last_value.ToString();
            }
        }

        protected override void ResetThis()
        {
            LastValue = null;
            base.ResetThis();
        }


        public override bool _internal_CheckToken(string token)
        {
            try
            {
                // bool.Parse ignores case and surrounding whitespace, so " TRUE " parses. Any
                // other text throws and lands in the catch, which leaves LastValue and Status
                // unchanged.
                var value = bool.Parse(token);

                var pass_check = value == _expected;
                LastValue = value;
                Status = pass_check ? TestStatus.PassingRequired : TestStatus.FailingRequired;

                return pass_check;
            }
            catch (Exception e)
            {
                Log.Record(Log.LineViewLogLevel.DEBUG, Log.LineViewLogCategory.GENERAL, String.Format("Exception when parsing token \"{0}\" to bool", e.Message));
                return false;
            }
        }

        protected override EolTestResult TestResult()
        {
            var result = new EolTestResult();

            if (LastValue != null)
            {
                result.Result = new Value();
                result.Result.BoolValue = (bool)LastValue;
            }

            // Min and Max both equal Expected, so the range check passes only on an exact match.
            // With Expected true and LastValue false, a Result of false falls outside true..true.
            // Result stays unset when nothing was parsed.
            result.Min = new Value();
            result.Min.BoolValue = Expected;

            result.Max = new Value();
            result.Max.BoolValue = Expected;

            result.UsesRangeCheck = true;

            return result;
        }



        override public GlobalParseString LongDescription
        {
            get
            {
                // Required is shown as the inverse of pass-on-inactive.
                return string.Format("Value: {0}\nExpected: {1}\nRequired: {2}", LastValue, _expected, !_pass_on_inactive);
            }
        }

        public override string ToString()
        {
            return LongDescription;
        }
    }
}
