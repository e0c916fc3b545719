/*
 * Holds fixed settings shared across the application: default calibration and geometry values,
 * per-sport size limits, timing windows, angle and speed limits, window sizes, paths of
 * instruction text files and parts of test-result file names. Most members are const, so their
 * values are copied into calling code at compile time, and changing one means rebuilding every
 * assembly that uses it. The few static fields can be reassigned at run time, and every reader
 * then sees the new value. Nothing here is computed; callers read the members directly.
 */
using System;
using log4net;
using System.Windows;

namespace Torbenia.LineScan.LineView.Core
{
    public class Constants
    {
        /// <summary>
        /// Static rather than const, so it can be set at run time; any code that reads it before
        /// then sees the initial value.
        /// </summary>
        public static String APP_VERSION_STRING = "";
        public static int TRACE_UI_DEPTH = 2000;

        public static string MAIN_REGION_NAME = "ContentRegion";

        /// <summary>
        /// Multiplying an angle in radians by this gives degrees, e.g. 0.5 rad times 57.2958 is
        /// about 28.65 degrees.
        /// </summary>
        public const double RAD_TO_DEGREES = 57.295827908797776;

        /// <summary>
        /// All four C channels default to the same window, from pixel 100 to pixel 1100, a span of
        /// 1000 pixels.
        /// </summary>
        public const int DEFAULT_C1_START_PIXEL = 100;
        public const int DEFAULT_C1_STOP_PIXEL = 1100;
        public const int DEFAULT_C2_START_PIXEL = 100;
        public const int DEFAULT_C2_STOP_PIXEL = 1100;
        public const int DEFAULT_C3_START_PIXEL = 100;
        public const int DEFAULT_C3_STOP_PIXEL = 1100;
        public const int DEFAULT_C4_START_PIXEL = 100;
        public const int DEFAULT_C4_STOP_PIXEL = 1100;

        public const int DEFAULT_BASELINE_OFFSET = 20;
        public const int DEFAULT_TRIGGER_THRESHOLD = 4;

        public const int DEFAULT_P1_WIDTH = 14700;
        public const int DEFAULT_P1_HEIGHT = 11050;
        public const int DEFAULT_P1_X_ORIGIN = 7149;      // should essentially be P1_WIDTH/2. This left some extra room to the left
        public const int DEFAULT_P1_Y_ORIGIN = 10957;     // seems to give the best calculation for zero drift.
        public const double DEFAULT_P1_SCALING_FACTORY_Y = 1.0;


        public const double DEFAULT_P2_SCALING_FACTORY_Y = 1.0;
        public const int DEFAULT_P3_WIDTH = 3000;
        public const int DEFAULT_P3_HEIGHT = 700;
        public const int DEFAULT_P3_OFFSET = 0;
        public const int DEFAULT_P1_P2_DISTANCE = 4000;
        public const int DEFAULT_P2_P3_DISTANCE = 1200;
        // Depth for a curved screen - 0 for all other TDs
        public const int DEFAULT_CURVED_SCREEN_DEPTH = 0;

        /// <summary>
        /// There are six bands, each named by its lower and upper bound, and the last is
        /// open-ended; only the 100_125 band and the bands above it default to more than 1.0, and
        /// the rest default to 1.0.
        /// </summary>
        public const double DEFAULT_VERTICAL_ANGLE_SCALER_0_50 = 1.0;
        public const double DEFAULT_VERTICAL_ANGLE_SCALER_50_75 = 1.0;
        public const double DEFAULT_VERTICAL_ANGLE_SCALER_75_100 = 1.0;
        public const double DEFAULT_VERTICAL_ANGLE_SCALER_100_125 = 1.04;
        public const double DEFAULT_VERTICAL_ANGLE_SCALER_125_150 = 1.05;
        public const double DEFAULT_VERTICAL_ANGLE_SCALER_150_UP = 1.05;

        /// <summary>
        /// Uses the same six bands as the vertical angle scalers, but every band defaults to 1.0.
        /// </summary>
        public const double DEFAULT_SPEED_SCALER_0_50 = 1.0;
        public const double DEFAULT_SPEED_SCALER_50_75 = 1.0;
        public const double DEFAULT_SPEED_SCALER_75_100 = 1.0;
        public const double DEFAULT_SPEED_SCALER_100_125 = 1.0;
        public const double DEFAULT_SPEED_SCALER_125_150 = 1.0;
        public const double DEFAULT_SPEED_SCALER_150_UP = 1.0;

        public const double DEFAULT_DH_BALL_SPEED_FIRST_RAMP_COEF = 1;
        public const double DEFAULT_DH_BALL_SPEED_SECOND_RAMP_COEF = 1;

        public const double DEFAULT_BACKSPIN_POLYNOMIAL_1_W = 0.75;




        /// <summary>
        /// These are the per-sport upper size limits; golf has the smallest default, and basketball
        /// and soccer share the largest.
        /// </summary>
        public const int DEFAULT_BASEBALL_MAX_SIZE = 600;
        public const int DEFAULT_BASKETBALL_MAX_SIZE = 1200;
        public const int DEFAULT_GOLF_MAX_SIZE = 350;
        public const int DEFAULT_SOCCER_MAX_SIZE = 1200;
        public const int DEFAULT_HOCKEY_MAX_SIZE = 500;
        public const int DEFAULT_FOOTBALL_MAX_SIZE = 1000;
        public const int DEFAULT_OTHER_MAX_SIZE = 1000;

        public const int DEFAULT_SAME_PLANE_IN_MILLISECONDS = 200;
        public const int DEFAULT_FULL_SHOT_IN_MILLISECONDS = 1000;
        public const int DEFAULT_PUTTS_IN_MILLISECONDS = 1000;

        public const int DEFAULT_CAMERA_SYNC_IN_TICKS = 325;

        public const string DEFAULT_BALL_DIAMETER = "xxx";
        public const double DEFAULT_CLUB_SETTINGS_VALUE = 1.0;

        public const int DEFAULT_ROLL_P1_MAX_HEIGHT = 500;
        public const int DEFAULT_ROLL_P2_MAX_HEIGHT = 500;
        public const double DEFAULT_ROLL_MAX_VELOCITY = 25;
        public const bool DEFAULT_PUTTING_MODE_NOT_REQUIRED = true;

        /// <summary>
        /// The limits are not symmetric: 25 above and -10 below.
        /// </summary>
        public const double  DEFAULT_VERT_ANGLE_LIMIT_UP = 25;
        public const double  DEFAULT_VERT_ANGLE_LIMIT_DOWN = -10;
        public const double  DEFAULT_VERT_ANGLE_SPEED_LIMIT = 15;

        /// <summary>
        /// 255 is the largest value a byte can hold.
        /// </summary>
        public const uint MAX_SIGNAL_LEVEL = 255U;

        /// <summary>
        /// Static, not const, so the port can be reassigned at run time.
        /// </summary>
        public static int GRPC_DEFAULT_PORT = 50051;

        public const int SCAN_RANGE_PADDING_NEAR_MIDDLE = 60;
        public const int SCAN_RANGE_PADDING_NEAR_WALL = 85;
        public const int ZOOM_RANGE_AROUND_SCAN_RANGE = 150;
        public const double SCAN_RANGE_INCHES_FROM_WALL = 8.25;

        /// <summary>
        /// Both layouts share a height of 900; only the width differs, 1600 against 1366.
        /// </summary>
        public const int WIDE_MAIN_WINDOW_WIDTH = 1600;
        public const int WIDE_MAIN_WINDOW_HEIGHT = 900;
        public const int SMALL_MAIN_WINDOW_WIDTH = 1366;
        public const int SMALL_MAIN_WINDOW_HEIGHT = 900;

        /// <summary>
        /// These are relative paths under an instructions folder, written with forward slashes.
        /// </summary>
        public const string LAYOUT_PLANE_1_INSTRUCTIONS_FILENAME = "instructions/LayoutMatPlane1Instructions.txt";
        public const string LAYOUT_PLANE_2_INSTRUCTIONS_FILENAME = "instructions/LayoutMatPlane2Instructions.txt";
        public const string TILT_INSTRUCTIONS_FILENAME = "instructions/TiltAlignInstructions.txt";
        public const string ROTATION_INSTRUCTIONS_FILENAME = "instructions/RotationAlignInstructions.txt";
        public const string PAN_INSTRUCTIONS_FILENAME = "instructions/PanAlignInstructions.txt";
        public const string CONFIRM_TILT_INSTRUCTIONS_FILENAME = "instructions/ConfirmAlignmentInstructions.txt";
        public const string ADJUST_PROJECTOR_INSTRUCTIONS_FILENAME = "instructions/ProjectorAlignmentInstructions.txt";
        public const string INPUT_DIMENSIONS_INSTRUCTIONS_FILENAME = "instructions/InputSimDimensionInstructions.txt";
        public const string BOOTH_INPUT_INSTRUCTIONS_FILENAME = "instructions/BoothInputInstructions.txt";

        public const int METADATA_OFFSET_COUNT = 56;
        public const double DEFAULT_TRACKS_SPEED_ADJUSTOR = 0.97;
        public static string TEST_PB_FILE_SUFFEX = "_G3lsEolResult_pb.json";
        /// <summary>
        /// A .NET custom date format that uses hyphens and an underscore, so its output contains no
        /// colons or spaces.
        /// </summary>
        public static string TEST_TIME_FORMAT_STRING = "yyyy-MM-dd_HH-mm-ss";
    }
}
