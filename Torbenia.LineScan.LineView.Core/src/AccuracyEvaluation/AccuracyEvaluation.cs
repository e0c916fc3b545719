using System;

namespace Torbenia.LineScan.LineView.Core.AccuracyEvaluation
{
    /// <summary>
    /// One target of the accuracy test, a row of accuracy_targets.csv (CsvHelper maps the columns by
    /// these names). Positions, diameters and thresholds are in hundredths of an inch, speeds in mph.
    /// </summary>
    public class AccuracyEvaluationTarget
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int RedDiameter { get; set; }
        public int YellowDiameter { get; set; }
        public int GreenDiameter { get; set; }
        public double PlaneAlignmentThresholdWarning { get; set; }
        public double PlaneAlignmentThresholdError { get; set; }
        public double MinimumShotSpeed { get; set; }
        public double MaximumShotSpeed { get; set; }
    }

    /// <summary>
    /// How one target was judged: the operator's button and the plane alignment score.
    /// </summary>
    public class AccuracyEvaluationTargetResult
    {
        public enum ButtonPressResultStatus
        {
            Green,
            Red
        }

        public enum PlaneAlignmentResultStatus
        {
            Pass,
            Warn,
            Fail,
            Unknown
        }

        public AccuracyEvaluationTarget Target { get; set; }
        public ButtonPressResultStatus ButtonPressResult { get; set; }
        public PlaneAlignmentResultStatus PlaneAlignmentResult { get; set; }
        public double P1MisalignmentInches { get; set; }
        public double P2MisalignmentInches { get; set; }
    }

    /// <summary>
    /// One button press of the accuracy test, a row of accuracy_test_results.csv.
    /// </summary>
    public class AccuracyEvalHistoryItem
    {
        public string ButtonClicked { get; set; }
        public int TargetX { get; set; }
        public int TargetY { get; set; }
        public double BallPositionX { get; set; }
        public double BallPositionY { get; set; }
        public int RedDiameter { get; set; }
        public int YellowDiameter { get; set; }
        public int GreenDiameter { get; set; }
        public double PlaneAlignmentThresholdWarning { get; set; }
        public double PlaneAlignmentThresholdError { get; set; }
        public double VelocityZ { get; set; }
        public int Plane1DifferentialMs { get; set; }
        public int Plane2DifferentialMs { get; set; }
        public double Plane1AlignmentError100thInches { get; set; }
        public double Plane2AlignmentError100thInches { get; set; }
        public string Camera1EventString { get; set; }
        public string Camera2EventString { get; set; }
        public string Camera3EventString { get; set; }
        public string Camera4EventString { get; set; }
        public string Error { get; set; }
    }

    /// <summary>
    /// The grade of the last accuracy test (1 passed, 0.5 warning, 0 failed), saved as LastTestResult.json.
    /// </summary>
    public class AccuracyTestResult
    {
        public double Result { get; set; }
        public DateTime TestDate { get; set; }
    }
}
