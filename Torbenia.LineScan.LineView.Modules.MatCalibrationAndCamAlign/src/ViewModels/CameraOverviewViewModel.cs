/*
 * Drives the alignment overview step for a single camera. The constructor picks a title, image and
 * video for that camera. Commands move the stepper forward or back, or load or clear a replacement
 * camera file. Everything this class sends to the rest of the program goes out as events on the
 * shared event aggregator, and each event carries this instance's camera selection or parsed data
 * stamped with it. Loading opens a file dialog, parses an INI, JSON or binary protobuf file into
 * ReplacementCameraData, and then publishes it. The shown file name, which drives two bound flags,
 * changes only after a parse succeeds, on clear, or on CleanStep.
 */
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Torbenia.LineScan.LineView.Core.Events;
using Google.Protobuf;
using IniParser;
using IniParser.Model;
using Microsoft.Win32;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

using static Torbenia.LineScan.LineView.Core.Log;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    /// <summary>
    /// Implements IBaseStepViewModel so a stepper host can call StepEntered, StepExited and
    /// CleanStep. The camera is set once in the constructor and is never reassigned.
    /// </summary>
    public class CameraOverviewViewModel : BindableBase, IBaseStepViewModel
    {
        // overview image and video sources for each camera

        private static string CAMERA_1_OVERVIEW_IMAGE_SRC = "pack://siteoforigin:,,,/images/Cam1Overview.png";
        private static string CAMERA_2_OVERVIEW_IMAGE_SRC = "pack://siteoforigin:,,,/images/Cam2Overview.png";
        private static string CAMERA_3_OVERVIEW_IMAGE_SRC = "pack://siteoforigin:,,,/images/Cam3Overview.png";
        private static string CAMERA_4_OVERVIEW_IMAGE_SRC = "pack://siteoforigin:,,,/images/Cam4Overview.png";

        private static string CAMERA_1_OVERVIEW_VIDEO_SRC = "pack://siteoforigin:,,,/videos/CamMain.wmv";
        private static string CAMERA_2_OVERVIEW_VIDEO_SRC = "pack://siteoforigin:,,,/videos/CamMain.wmv";
        private static string CAMERA_3_OVERVIEW_VIDEO_SRC = "pack://siteoforigin:,,,/videos/CamMain.wmv";
        private static string CAMERA_4_OVERVIEW_VIDEO_SRC = "pack://siteoforigin:,,,/videos/CamMain.wmv";

        private IEventAggregator _eventAggregator = null;
        /// <summary>
        /// This selection is the payload of the continue, back and clear events. It also overwrites
        /// the camera selection inside every parsed replacement file.
        /// </summary>
        private CameraSelection _cameraSelection;

        /// <summary>
        /// Each command field stays null until its property is first read.
        /// </summary>
        private DelegateCommand _commandContinueOverviewStepper;
        private DelegateCommand _commandBackOverviewStepper;
        private DelegateCommand _commandUseReplacementCamera;
        private DelegateCommand _commandClearReplacementCamera;

        private string _cameraOverviewTitleString = "";
        private string _cameraOverviewImageString = "";
        private string _cameraOverviewVideoString = "";

        /// <summary>
        /// An empty string means no replacement file is loaded. Only the file name is stored, never
        /// the full path.
        /// </summary>
        private string _replacementFileSourceString = "";

        public CameraOverviewViewModel(IEventAggregator ea, CameraSelection camSelection)
        {
            _eventAggregator = ea;
            _cameraSelection = camSelection;

            // Any value other than the four cases leaves the title, image and video as empty
            // strings, so the log line below then begins with " Overview".
            switch (camSelection)
            {
                case CameraSelection.Camera1:
                    CameraOverviewTitleString = "Camera 1 Alignment";
                    CameraOverviewImageString = CAMERA_1_OVERVIEW_IMAGE_SRC;
                    CameraOverviewVideoString = CAMERA_1_OVERVIEW_VIDEO_SRC;
                    break;
                case CameraSelection.Camera2:
                    CameraOverviewTitleString = "Camera 2 Alignment";
                    CameraOverviewImageString = CAMERA_2_OVERVIEW_IMAGE_SRC;
                    CameraOverviewVideoString = CAMERA_2_OVERVIEW_VIDEO_SRC;
                    break;
                case CameraSelection.Camera3:
                    CameraOverviewTitleString = "Camera 3 Alignment";
                    CameraOverviewImageString = CAMERA_3_OVERVIEW_IMAGE_SRC;
                    CameraOverviewVideoString = CAMERA_3_OVERVIEW_VIDEO_SRC;
                    break;
                case CameraSelection.Camera4:
                    CameraOverviewTitleString = "Camera 4 Alignment";
                    CameraOverviewImageString = CAMERA_4_OVERVIEW_IMAGE_SRC;
                    CameraOverviewVideoString = CAMERA_4_OVERVIEW_VIDEO_SRC;
                    break;
            }


            _eventAggregator.GetEvent<GrpcConnectionChangedEvent>().Subscribe((connected) =>
            {
            });
            Record(LineViewLogLevel.DEBUG, LineViewLogCategory.INIT, CameraOverviewTitleString + " Overview View Module constructed");
        }

        #region Command Delegates
        public DelegateCommand CommandContinueCameraAlignStepper
        {
            // The command is created on first read and cached, so every later read returns the
            // same instance. The other three command properties work the same way.
            get { return _commandContinueOverviewStepper ?? (_commandContinueOverviewStepper = new DelegateCommand(ContinueCameraAlignStepper)); }
        }

        public DelegateCommand CommandBackCameraAlignStepper
        {
            get { return _commandBackOverviewStepper ?? (_commandBackOverviewStepper = new DelegateCommand(BackCameraAlignStepper)); }
        }

        public DelegateCommand CommandUseReplacementCamera
        {
            get { return _commandUseReplacementCamera ?? (_commandUseReplacementCamera = new DelegateCommand(UseReplacementCamera)); }
        }

        public DelegateCommand CommandClearReplacementCamera
        {
            get { return _commandClearReplacementCamera ?? (_commandClearReplacementCamera = new DelegateCommand(ClearReplacementCamera)); }
        }
        #endregion


        public string CameraOverviewTitleString
        {
            get { return _cameraOverviewTitleString; }
            set
            {
                SetProperty(ref _cameraOverviewTitleString, value);
            }
        }

        public string CameraOverviewImageString
        {
            get { return _cameraOverviewImageString; }
            set
            {
                SetProperty(ref _cameraOverviewImageString, value);
            }
        }

        public string CameraOverviewVideoString
        {
            get { return _cameraOverviewVideoString; }
            set
            {
                SetProperty(ref _cameraOverviewVideoString, value);
            }
        }

        /// <summary>
        /// Setting the file name also refreshes the two replacement flags, which are computed from
        /// this field.
        /// </summary>
        public string ReplacementFileSourceString
        {
            get { return _replacementFileSourceString; }
            set
            {
                SetProperty(ref _replacementFileSourceString, value);
                // The flag properties have no backing fields of their own. Without these
                // notifications, bound controls would not update after a load, clear or CleanStep.
                RaisePropertyChanged("IsUsingReplacementFile");
                RaisePropertyChanged("IsNotUsingReplacementFile");
            }
        }

     
        public bool IsUsingReplacementFile
        {
            get
            {
                // True for any non-null, non-empty name. IsNotUsingReplacementFile below returns
                // the exact complement, so either one can be bound directly.
                return (_replacementFileSourceString != null) && (_replacementFileSourceString != "");
            }
        }

        public bool IsNotUsingReplacementFile
        {
            get
            {
                return (_replacementFileSourceString == null) || (_replacementFileSourceString == "");
            }
        }
    
        private void ContinueCameraAlignStepper()
        {
            // Publishes only the camera selection, so a subscriber can tell which camera's stepper
            // should advance.
            _eventAggregator.GetEvent<SingleCameraAlignStepperContinueEvent>().Publish(_cameraSelection);
        }

        private void BackCameraAlignStepper()
        {
            // Two events go out in order: first the single-camera back event with this camera,
            // then the overall overview back event with no payload.
            _eventAggregator.GetEvent<SingleCameraAlignStepperBackEvent>().Publish(_cameraSelection);
            _eventAggregator.GetEvent<CalAndAlignOverviewStepperBackEvent>().Publish();
        }

        private void UseReplacementCamera()
        {
            string filePath = "";
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "Select Replacement Camera File";
            openFileDialog.InitialDirectory = "shell:MyComputerFolder";
            openFileDialog.FileName = "";
            openFileDialog.DefaultExt = "*.json";
            // Offers JSON, binary and all files. An .ini file, which the switch below accepts, can
            // only be picked through the All files entry.
            openFileDialog.Filter = "JSON Replacement " +
                        "Files (*.json)|*.json|" +
                        "Binary Replacement File (*.bin)|*.bin|" +
                        "All files (*.*)|*.*";


            // ShowDialog returns a nullable bool. Cancel or a null result returns right away, with
            // no state changed and no event published.
            if (openFileDialog.ShowDialog() == true)
            {
                filePath = openFileDialog.FileName;
            }
            else
            {
                return;
            }

            // handle parsing based on file type
            string fileType = Path.GetExtension(filePath);
            try
            {
                // Every case of the switch replaces this initial value or throws. A file with no
                // extension gives an empty extension, which falls to default.
                ReplacementCameraData newReplacementCameraData = new ReplacementCameraData();
                // The extension is matched ignoring case; any other type is reported as an error
                // and nothing is published.
                switch (fileType.ToLowerInvariant())
                {
                    case ".ini":
                        newReplacementCameraData = ParseIniReplacementPreCalibrationFile(filePath);
                        break;
                    case ".json":
                        newReplacementCameraData = ParseJsonReplacementPreCalibrationFile(filePath);
                        break;
                    case ".bin":
                        newReplacementCameraData = ParseBinaryReplacementPreCalibrationFile(filePath);
                        break;
                    default:
                        throw new Exception("Unsupported file type " + fileType);
                }

                // Set only after parsing succeeds. A failed load therefore keeps any earlier file
                // name and publishes nothing.
                ReplacementFileSourceString = Path.GetFileName(filePath);
                _eventAggregator.GetEvent<NewReplacementCameraDataRequestedEvent>().Publish(newReplacementCameraData);


            }
            catch (Exception ex)
            {
                // ex.Message already carries the parser's prefix. For example, the user might see
                // "Error INI file: INI Replacement Camera data has no serial number".
                MessageBox.Show("Error parsing " + Path.GetFileName(filePath) + " as a Replacement Camera Pre-Calibration file - is this a Replacement Camera Pre-Calibration file?\n\n" + ex.Message,
              "File Not System Calibration File", MessageBoxButton.OK, MessageBoxImage.Information);
            }


        }

        private void ClearReplacementCamera()
        {
            ReplacementFileSourceString = "";
            // Unlike loading, clearing publishes only this camera's selection and no data.
            _eventAggregator.GetEvent<ClearReplacementCameraDataRequestedEvent>().Publish(_cameraSelection);
        }

        private ReplacementCameraData ParseJsonReplacementPreCalibrationFile(string replacementPreCalFile)
        {
            ReplacementCameraData parsedReplacementPreCalFile = new ReplacementCameraData();
            using (StreamReader replacementFile = new StreamReader(replacementPreCalFile))
            {
                try
                {
                    // The Settings argument is the protobuf JSON parser's recursion limit, set
                    // here to 100.
                    JsonParser replacementPreCalJsonParser = new JsonParser(new JsonParser.Settings(100));
                    string jsonString = replacementFile.ReadToEnd();
                    parsedReplacementPreCalFile = replacementPreCalJsonParser.Parse<ReplacementCameraData>(jsonString);
                    // Whatever camera selection the file holds is discarded, and this step's
                    // camera is stored in its place.
                    parsedReplacementPreCalFile.CameraBoardInfo.CameraSelection = _cameraSelection;
                }
                catch (Exception ex)
                {
                    // Any read or parse failure is rethrown with only its message kept, prefixed
                    // so the dialog shows the JSON context.
                    throw new Exception("Error Parsing JSON: " + ex.Message);
                }
                finally
                {
                    replacementFile.Close(); // close the file even if there are exceptions
                }
            }
            return parsedReplacementPreCalFile;
        }

        private ReplacementCameraData ParseIniReplacementPreCalibrationFile(string replacementPreCalFile)
        {
            ReplacementCameraData parsedReplacementCameraDataFile = new ReplacementCameraData();
            try
            {
                var parser = new FileIniDataParser();
                IniData data = parser.ReadFile(replacementPreCalFile);

                // Both sub-messages are created here before any of their fields are assigned
                // below.
                parsedReplacementCameraDataFile.CameraBoardInfo = new CameraBoardInfo();
                parsedReplacementCameraDataFile.CameraCalData = new CameraCalData();

                // parse cal file data first
                parsedReplacementCameraDataFile.CameraCalData.NumCameraCurvePoints = G3LSIniParserHelper.ParseUint(data["Camera_Cal_Data"]["points"], 0u);
                // A count of zero is rejected, whether the key says zero or the parser fell back
                // to the 0 default.
                if (parsedReplacementCameraDataFile.CameraCalData.NumCameraCurvePoints == 0)
                {
                    throw new Exception("INI Replacement Camera data has no cal points");
                }

                // Keys are numbered from 1. For example, points=3 reads point_1, point_2 and
                // point_3 from the Camera_Cal_Data section.
                for (uint i = 1; i <= parsedReplacementCameraDataFile.CameraCalData.NumCameraCurvePoints; i++)
                {
                    string calDataKeyString = String.Format("point_{0}", i);
                    // Missing points come back as the "NAN" fallback and are skipped. So are
                    // entries that do not split into exactly two parts. For example, with
                    // points=3, point_2 missing and point_3 set to "120,4.5,7", the curve holds
                    // only point_1, while NumCameraCurvePoints still says 3.
                    string rawPointData = G3LSIniParserHelper.ParseString(data["Camera_Cal_Data"][calDataKeyString], "NAN");
                    // each point is stored as a comma seperated pair of strings: pixel, angle
                    if (rawPointData != "NAN")
                    {
                        List<string> pointSplit = new List<string>();
                        pointSplit = rawPointData.Split(',').ToList();
                        if(pointSplit.Count() == 2)
                        {
                            CalCurvePoint p = new Torbenia.G3Ls.CalCurvePoint();
                            // The pixel value is parsed as unsigned and the angle as double, each
                            // with 0 as the given default.
                            p.FPixel = G3LSIniParserHelper.ParseUint(pointSplit[0], 0u);
                            p.FAngle = G3LSIniParserHelper.ParseDouble(pointSplit[1], 0d);
                            parsedReplacementCameraDataFile.CameraCalData.CameraCurve.Add(p);
                        }
                    }
                }

                // now parse camera board info
                parsedReplacementCameraDataFile.CameraBoardInfo.CameraSelection = _cameraSelection;
                parsedReplacementCameraDataFile.CameraBoardInfo.CameraBoard = new BoardInfo();
                // The serial number is required. The "NAN" fallback signals that the key is
                // absent, and that aborts the whole parse.
                parsedReplacementCameraDataFile.CameraBoardInfo.CameraBoard.SerialNumber = G3LSIniParserHelper.ParseString(data["Camera_Board_Info"]["serial_number"], "NAN");
                if (parsedReplacementCameraDataFile.CameraBoardInfo.CameraBoard.SerialNumber == "NAN")
                {
                    throw new Exception("INI Replacement Camera data has no serial number");
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown inside this try, including the two checks above, are wrapped
                // too. For example, the message might read "Error INI file: INI Replacement Camera
                // data has no cal points".
                throw new Exception("Error INI file: " + ex.Message);
            }

            return parsedReplacementCameraDataFile;
        }

      
        private ReplacementCameraData ParseBinaryReplacementPreCalibrationFile(string replacementPreCalFile)
        {
            ReplacementCameraData parsedReplacementCameraDataFile = new ReplacementCameraData();

            try
            {
                // The using block closes the stream whether parsing succeeds or throws.
                using (var input = File.OpenRead(replacementPreCalFile))
                {
                    // Reads the protobuf binary wire format for ReplacementCameraData directly
                    // from the stream.
                    parsedReplacementCameraDataFile = ReplacementCameraData.Parser.ParseFrom(input);
                    // As with JSON, the file's camera selection is replaced by this step's camera.
                    parsedReplacementCameraDataFile.CameraBoardInfo.CameraSelection = _cameraSelection;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("Error parsing binary file: " + ex.Message);
            }

            return parsedReplacementCameraDataFile;
        }

        #region IBaseStepViewModel Interface methods

        public void StepEntered()
        {
        }

        public void StepExited()
        {
        }

        /// <summary>
        /// Resets the file name through the setter so the flags refresh. Unlike
        /// ClearReplacementCamera, it publishes no event.
        /// </summary>
        public void CleanStep()
        {
            ReplacementFileSourceString = "";
        }
        #endregion

    }
}
