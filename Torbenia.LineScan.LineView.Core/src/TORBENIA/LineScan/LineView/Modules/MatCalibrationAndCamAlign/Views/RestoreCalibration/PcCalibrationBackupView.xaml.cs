/*
 * Represents one stored calibration backup, read from the PC or the hub, as a bindable list item.
 * The constructor takes the system calibration, an optional pre-calibration and optional
 * manufacturing info, derives the local timestamp and title, and records the status.
 * CalibrationText, BackgroundColor, IsSelectable and IsIncomplete are computed on each read, so
 * every setter whose data feeds them also raises change notifications for those names. The hub and
 * camera serial properties read and write inside the ManufacturingInfo message and run format
 * validation, and failures are reported through INotifyDataErrorInfo. Instances sort newest first,
 * and Clone rebuilds one through the constructor.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Media;
using Prism.Mvvm;
using Torbenia.G3Ls;
using Google.Protobuf;
using Google.Protobuf.Collections;
using G3LS_Plugin;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.Views.RestoreCalibration
{
    /// <summary>
    /// Change notification comes from Prism's BindableBase, whose SetProperty raises
    /// PropertyChanged only when the new value differs from the stored one.
    /// </summary>
    public class BackupCalibrationInfo : BindableBase, IComparable<BackupCalibrationInfo>, INotifyDataErrorInfo, ICloneable
    {
        #region Fields
        private string? _title;
        private DateTime _dateTime;
        private string _filePath;
        private CalibrationData? _systemCalibrationData;
        private PreCalibrationData? _preCalibrationData;
        private ManufacturingInfo? _manufacturingInfo;
        private BackupSources _backupSource;
        private CalibrationStatuses _calibrationStatus;
        private bool _isActiveBackup;

        #endregion
        #region Properties
        public enum BackupSources
        {
            PC,
            Hub
        }

        /// <summary>
        /// Active, Success and Warning make an entry selectable; Incomplete and Failure do not, and
        /// both get the same light coral background.
        /// </summary>
        public enum CalibrationStatuses
        {
            Active,
            Success,
            Warning,
            Incomplete,
            Failure
        }

        /// <summary>
        /// Row colour, recomputed from CalibrationStatus on every read; any value outside the five
        /// named statuses falls through to white.
        /// </summary>
        public Brush BackgroundColor
        {
            get
            {
                switch (CalibrationStatus)
                {
                    case (CalibrationStatuses.Active):
                        return Brushes.LightGreen;

                    case (CalibrationStatuses.Success):
                        return Brushes.Transparent;
                    case (CalibrationStatuses.Warning):
                        return WARNING_BRUSH;

                    case (CalibrationStatuses.Incomplete):
                        return Brushes.LightCoral;

                    case (CalibrationStatuses.Failure):
                        return Brushes.LightCoral;                      

                    default:
                        return Brushes.White;

                }
            }
        }

        /// <summary>
        /// Must stay above WARNING_BRUSH because static field initializers run in textual order;
        /// otherwise the brush would be built from a default Color, which is fully transparent
        /// black.
        /// </summary>
        private static Color WARNING_COLOR = Color.FromRgb(255, 255, 145);
        /// <summary>
        /// One shared brush serves every Warning row instead of a new brush on each read.
        /// </summary>
        private static Brush WARNING_BRUSH = new SolidColorBrush(WARNING_COLOR);
        /// <summary>
        /// True only for Active, Success and Warning; Incomplete, Failure and any other value give
        /// false.
        /// </summary>
        public bool IsSelectable
        {
            get
            {
                if (CalibrationStatus == CalibrationStatuses.Active)
                {
                    return true;
                }
                if (CalibrationStatus == CalibrationStatuses.Success)
                {
                    return true;
                }

                if (CalibrationStatus == CalibrationStatuses.Warning)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Set by the constructor from the local calibration time.
        /// </summary>
        public string? Title
        {
            get
            {
                return _title;
            }

            set
            {
                SetProperty(ref _title, value);
            }
        }

        public DateTime DateTime 
        { 
            get
            {
                return _dateTime;
            }

            set 
            {
                SetProperty(ref _dateTime, value); 
            }
        }


        public string FilePath
        { 
            get
            {
                return _filePath;
            }
            
            set
            {
                SetProperty(ref _filePath, value);
            }        
        }

        public CalibrationData? SystemCalibrationData
        { 
            get 
            {
                return _systemCalibrationData;            
            }

            set
            {
                SetProperty(ref _systemCalibrationData, value);
                // CalibrationText and IsIncomplete are computed from this data, so bindings to
                // them have to be told to reread.
                RaisePropertyChanged(nameof(CalibrationText));
                RaisePropertyChanged(nameof(IsIncomplete));
            }
        }


        public PreCalibrationData? PreCalibrationData
        {
            get
            {
                return _preCalibrationData;
              
            }

            set
            {
                SetProperty(ref _preCalibrationData, value);
                // Same dependants as SystemCalibrationData: the text gains or loses its
                // pre-calibration block, and the validity check result can change.
                RaisePropertyChanged(nameof(CalibrationText));
                RaisePropertyChanged(nameof(IsIncomplete));
            }        
        }

        public ManufacturingInfo? ManufacturingInfo
        {
            get
            {                
                return _manufacturingInfo;            
            }
            
            set
            {
                SetProperty(ref _manufacturingInfo, value);
                RaisePropertyChanged(nameof(CalibrationText));
                // Every serial accessor and the incompleteness check read through this object, so
                // all of them are refreshed when it is replaced.
                RaisePropertyChanged(nameof(HubSerial));
                RaisePropertyChanged(nameof(Camera1Serial));
                RaisePropertyChanged(nameof(Camera2Serial));
                RaisePropertyChanged(nameof(Camera3Serial));
                RaisePropertyChanged(nameof(Camera4Serial));
                RaisePropertyChanged(nameof(IsIncomplete));
            }        
        }

        public BackupSources BackupSource
        { 
            get
            {
                return _backupSource;
            }
            set
            {
                SetProperty(ref _backupSource, value);            
            }        
        }

        public CalibrationStatuses CalibrationStatus
        {
            get
            {
                return _calibrationStatus;
            }
            set
            {
                SetProperty(ref _calibrationStatus, value);
                // Both derived properties switch on the status, so they are refreshed with it.
                RaisePropertyChanged(nameof(BackgroundColor));
                RaisePropertyChanged(nameof(IsSelectable));
            }
        }

        public bool IsActiveBackup
        { 
            get 
            {
                return _isActiveBackup;            
            }
            
            set
            {
                SetProperty(ref _isActiveBackup, value);            
            }
        
        }

        public string CalibrationText 
        { 
            get
            {
                // Built afresh on each read. The system calibration section is always written, and
                // the starred pre-calibration block is appended only when PreCalibrationData is
                // present.
                var calibrationString = "";
                calibrationString += "System Calibration:"+Environment.NewLine;
                calibrationString += GetCalibrationString(SystemCalibrationData);
                if (null != PreCalibrationData)
                {
                    calibrationString += Environment.NewLine +"********************************************"+ Environment.NewLine;
                    calibrationString += "************* Pre Calibration **************"; 
                    calibrationString+= Environment.NewLine + "********************************************" +
                                        Environment.NewLine + Environment.NewLine;
                calibrationString += GetPreCalibrationString(PreCalibrationData);
                }
                return calibrationString;
            }
        }

        #region System Serial Number accessors
        /// <summary>
        /// Reads and writes the serial inside the ManufacturingInfo message rather than a backing
        /// field, so ManufacturingInfo must be set before either accessor is used.
        /// </summary>
        public string HubSerial
        { 
            get
            {
                return ManufacturingInfo.SystemSerialNumber;
            }
        
            set
            {
                this.ManufacturingInfo.SystemSerialNumber = value;
                // Mutating the message in place bypasses SetProperty, so this validation and the
                // ManufacturingInfo notification are what tell the view that something changed.
                ValidateSerialNumber(HubSerial, nameof(HubSerial));
                RaisePropertyChanged(nameof(ManufacturingInfo));
            }
        
        }

        /// <summary>
        /// Looks up the entry whose CameraSelection is Camera1 and gives an empty string when no
        /// entry has it; setting the value updates that entry and revalidates all four camera
        /// serials.
        /// </summary>
        public string Camera1Serial 
        { 
            get
            {
                return GetCameraSerialNumber(this.ManufacturingInfo, CameraSelection.Camera1);
            }
            set
            {
                SetCameraSerialNumber(ref this._manufacturingInfo, CameraSelection.Camera1, value);
            }        
        }


        /// <summary>
        /// Same pattern as Camera1Serial, keyed on Camera2.
        /// </summary>
        public string Camera2Serial 
        { 
            get
            {
                return GetCameraSerialNumber(this.ManufacturingInfo, CameraSelection.Camera2);
            }
            set
            {
                SetCameraSerialNumber(ref this._manufacturingInfo, CameraSelection.Camera2, value);
            }        
        }

        /// <summary>
        /// Same pattern as Camera1Serial, keyed on Camera3.
        /// </summary>
        public string Camera3Serial 
        { 
            get
            {
                return GetCameraSerialNumber(this.ManufacturingInfo, CameraSelection.Camera3);
            }
            set
            {
                SetCameraSerialNumber(ref this._manufacturingInfo, CameraSelection.Camera3, value);
            }        
        }

        /// <summary>
        /// Same pattern as Camera1Serial, keyed on Camera4.
        /// </summary>
        public string Camera4Serial 
        { 
            get
            {
                return GetCameraSerialNumber(this.ManufacturingInfo, CameraSelection.Camera4);
            }
            set
            {
                SetCameraSerialNumber(ref this._manufacturingInfo, CameraSelection.Camera4, value);
            }        
        }

        #endregion

        /// <summary>
        /// Newline-separated reasons from the last read of IsIncomplete; empty when nothing failed
        /// or before the first read.
        /// </summary>
        private string _isIncompleteReason = "";
        public string IsIncompleteReason
        {
            get
            {
                return _isIncompleteReason;

            }
            set
            {
                SetProperty(ref _isIncompleteReason,value);
            }
        }
        /// <summary>
        /// Every read reruns all three checks and rewrites IsIncompleteReason as a side effect, so
        /// a binding that shows the reason is current only after IsIncomplete has been read.
        /// </summary>
        public bool IsIncomplete
        {
            get
            {
                bool isIncomplete = false;
                // Cleared first so that reasons from an earlier read never linger when every check
                // now passes.
                IsIncompleteReason = "";
           
                List<string> reasonList = new List<string>();      
                if(!Gen3LineScanPlugin.IsSystemCalibrationValid(SystemCalibrationData))
                {
                    reasonList.Add("System Calibration Invalid");
                    isIncomplete = true;
                }

                if (! Gen3LineScanPlugin.IsPreCalibrationValid(PreCalibrationData))
                { 
                    reasonList.Add("Pre Calibration Invalid");
                    isIncomplete = true;                
                }

                // Only checks that serials are present and that there are four cameras; the format
                // rules in ValidateSerialNumber are not applied here.
                if(!IsManufacturingInfoValid(this.ManufacturingInfo))
                {
                    reasonList.Add("Missing Serial Numbers");
                    isIncomplete = true;                
                }           
                // Example: an invalid system calibration plus missing serials give System
                // Calibration Invalid, a newline, then Missing Serial Numbers; with no failures
                // the text is empty.
                IsIncompleteReason = String.Join(Environment.NewLine, reasonList);

                return isIncomplete;
            }        
        }

        #endregion

        /// <summary>
        /// calibrationData is dereferenced immediately, so it must not be null; preCalibrationData
        /// and manufacturingInfo may be null.
        /// </summary>
        public BackupCalibrationInfo(string filePath, BackupSources backupSource, CalibrationData calibrationData, PreCalibrationData? preCalibrationData, bool isActiveBackup, CalibrationStatuses status , ManufacturingInfo? manufacturingInfo = null)
        {
            this.BackupSource = backupSource;
             
            // CalibrationDate supplies whole seconds since the Unix epoch plus a nanosecond part;
            // the seconds give the base instant in UTC.
            var calibrationTime = DateTimeOffset.FromUnixTimeSeconds(calibrationData.CalibrationDate.Seconds);
            // A tick is 100 ns, so Nanos of 500,000,000 becomes 5,000,000 ticks, which is half a
            // second; integer division drops any remainder below 100 ns.
            calibrationTime = calibrationTime.AddTicks(calibrationData.CalibrationDate.Nanos / 100);
            // Converted to the machine's local time zone, which the title and sorting then use.
            DateTime = calibrationTime.UtcDateTime.ToLocalTime();

            // Full month name, day, four-digit year and 12-hour time with AM or PM, formatted with
            // the current culture.
            Title = DateTime.ToString("MMMM d, yyyy h:mm tt");
            FilePath = filePath;
            // Assigning through the properties raises the same dependent notifications as a later
            // change would.
            SystemCalibrationData = calibrationData;
            IsActiveBackup = isActiveBackup;
            PreCalibrationData = preCalibrationData;
            ManufacturingInfo = manufacturingInfo;
            CalibrationStatus = status;
        }

        #region Comparable methods
        /// <summary>
        /// Returns -1 when this backup is later than other and 1 otherwise, including equal times,
        /// so an ascending sort puts the newest backup first.
        /// </summary>
        public int CompareTo(BackupCalibrationInfo? other)
        {
            if (DateTime > other.DateTime)
            {
                return -1;
            }
            return 1;
        }


        #endregion


        #region INotifyDataErrorInfo methods
        /// <summary>
        /// Maps a property name to its error messages. A present key is what marks that property
        /// invalid, and HasErrors stays true while any key remains.
        /// </summary>
        private readonly Dictionary<string, ICollection<string>> _validationErrors = new Dictionary<string, ICollection<string>>();
        private void RaiseErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
         
        }

        /// <summary>
        /// Returns null, not an empty collection, for a null or empty name and for any property
        /// that has no entry.
        /// </summary>
        public IEnumerable GetErrors(string? propertyName)
        {
            if(string.IsNullOrEmpty(propertyName)||!_validationErrors.ContainsKey(propertyName))
            {
                return null;
            }

            return _validationErrors[propertyName];
        }

        public bool HasErrors => _validationErrors.Count>0;
        public event EventHandler<DataErrorsChangedEventArgs>? ErrorsChanged;
        #endregion

  


        #region Private methods

        /// <summary>
        /// Clears any earlier error for the key and signals that, then accepts the value if it
        /// matches one of three forms: exactly 10 digits, one letter followed by a space and 12
        /// digits, or exactly 12 digits. For example, 0123456789 and A 123456789012 pass, while
        /// A123456789012 fails because it lacks the space.
        /// </summary>
        private bool ValidateSerialNumber(string serialNumber, string serialNumKey)
        {
            _validationErrors.Remove(serialNumKey);
            RaiseErrorsChanged(serialNumKey);

            var hubSerialFormat = @"^\d{10}$";
            var camSerialFormat = @"^[a-zA-Z]{1} \d{12}$";
            var camSerialFormatV2 = @"^\d{12}$";

            var isCorrectFormat = false;
            try
            {
                // A null serial makes Regex.IsMatch throw ArgumentNullException, which lands in
                // the catch and counts as a bad format.
                isCorrectFormat = (Regex.IsMatch(serialNumber, hubSerialFormat, RegexOptions.IgnoreCase) ||
                                   Regex.IsMatch(serialNumber, camSerialFormat, RegexOptions.IgnoreCase) ||
                                   Regex.IsMatch(serialNumber, camSerialFormatV2, RegexOptions.IgnoreCase));
            }
            catch (Exception e)
            {
                isCorrectFormat = false;
            }

            //Serial number is incorrect, so mark it as an error
            if (!isCorrectFormat)
            {
                // An entry holding one empty message flags the property as invalid without giving
                // any text to show.
                ICollection<string> validationsErrorsForProperty = new List<string>();
                validationsErrorsForProperty.Add("");
                _validationErrors[serialNumKey] = validationsErrorsForProperty;

                RaiseErrorsChanged(serialNumKey);
             }
            //Serial number is correct
            else
            {
                if (_validationErrors.ContainsKey(serialNumKey))
                {
                    _validationErrors.Remove(serialNumKey);
                    RaiseErrorsChanged(serialNumKey);

                }
            }



            // The callers shown here ignore this result and rely on the error dictionary instead.
            return isCorrectFormat;
        }

        /// <summary>
        /// Returns the serial of the first entry whose CameraSelection matches, or an empty string
        /// when none matches, which ValidateSerialNumber then rejects.
        /// </summary>
        private string GetCameraSerialNumber(ManufacturingInfo manufacturingInfo, CameraSelection cameraSelection)
        {
            foreach (CameraBoardInfo cameraBoardInfo in manufacturingInfo.CameraBoardInfo)
            {
                if (cameraBoardInfo.CameraSelection == cameraSelection)
                {
                    return cameraBoardInfo.CameraBoard.SerialNumber;
                }
            }
            return "";
        }

        /// <summary>
        /// Sets the serial number of the camera corresponding to the passed CamerSelection to the passed serial number and also 
        /// updates the validation errors of all camera serial numbers. By using a "ref" modifier
        /// on the ManufacturingInfo argument, the changes made are made to the source ManufacturingInfo object this method
        /// was passed by passing the argument as a reference, rather than as a value.
        /// </summary>
        /// <param name="manufacturingInfo"></param>
        /// <param name="cameraSelection"></param>
        /// <param name="newSerialNumber"></param>

        private void SetCameraSerialNumber(ref ManufacturingInfo manufacturingInfo, CameraSelection cameraSelection, string newSerialNumber)
        {
            // Unlike the getter, which stops at the first match, this updates every entry with the
            // given selection; with no match nothing changes, but validation still runs.
            foreach (CameraBoardInfo cameraBoardInfo in manufacturingInfo.CameraBoardInfo)
            {
                if (cameraBoardInfo.CameraSelection == cameraSelection)
                {
                    cameraBoardInfo.CameraBoard.SerialNumber = newSerialNumber;
                }
            }

            // The message was changed in place, so the ManufacturingInfo notification is raised by
            // hand.
            RaisePropertyChanged(nameof(ManufacturingInfo));
            // All four cameras are revalidated, not only the edited one, so the error dictionary
            // reflects every camera's current serial.
            ValidateSerialNumber(Camera1Serial, nameof(Camera1Serial));
            ValidateSerialNumber(Camera2Serial, nameof(Camera2Serial));
            ValidateSerialNumber(Camera3Serial, nameof(Camera3Serial));
            ValidateSerialNumber(Camera4Serial, nameof(Camera4Serial));
        }


        /// <summary>
        /// Valid only when the info, its system serial and its camera list exist, the system serial
        /// is non-empty, there are exactly four camera entries, and every entry's serial is
        /// non-empty. Exceptions inside, such as an entry with no CameraBoard, count as invalid.
        /// Example: four entries with one empty serial give false, and so do three entries that all
        /// have serials.
        /// </summary>
        public static bool IsManufacturingInfoValid(ManufacturingInfo? manufacturingInfo)
        {
            var isValid = true;

            try
            {
                if ((null == manufacturingInfo) ||
                    (null == manufacturingInfo.SystemSerialNumber) ||
                    (null == manufacturingInfo.CameraBoardInfo))
                {
                    return false;
                }

                isValid = !string.IsNullOrEmpty(manufacturingInfo.SystemSerialNumber);
                isValid &= (manufacturingInfo.CameraBoardInfo.Count == 4);
                // Keeps AND-ing instead of returning early, so every entry is visited but any
                // single failure still decides the result.
                foreach (var cameraBoardInfo in manufacturingInfo.CameraBoardInfo)
                {
                    isValid &= !string.IsNullOrEmpty(cameraBoardInfo.CameraBoard.SerialNumber);
                }
            }
            catch (Exception e)
            {
                isValid = false;
            }
            return isValid;
        }

        #endregion

        #region Static Methods

       
      

        /// <summary>
        /// Writes each section as label and value lines under a bracketed heading, in a fixed
        /// order; calibrationData and every settings sub-message it reads must be non-null.
        /// </summary>
        public static string GetCalibrationString(CalibrationData? calibrationData)
        {
            var calibrationString = "";
            


            calibrationString += "[Camera Settings]" + Environment.NewLine;
            calibrationString += "HLO: " + calibrationData.CameraSettings.HLO + Environment.NewLine;
            calibrationString += "VLO: " + calibrationData.CameraSettings.VLO + Environment.NewLine;
            calibrationString += "c1 start pixel: " + calibrationData.CameraSettings.C1StartPixel + Environment.NewLine;
            calibrationString += "c1 stop pixel: " + calibrationData.CameraSettings.C1StopPixel + Environment.NewLine;
            calibrationString += "c2 start pixel: " + calibrationData.CameraSettings.C2StartPixel + Environment.NewLine;
            calibrationString += "c2 stop pixel: " + calibrationData.CameraSettings.C2StopPixel + Environment.NewLine;
            calibrationString += "c3 start pixel: " + calibrationData.CameraSettings.C3StartPixel + Environment.NewLine;
            calibrationString += "c3 stop pixel: " + calibrationData.CameraSettings.C3StopPixel + Environment.NewLine;
            calibrationString += "c4 start pixel: " + calibrationData.CameraSettings.C4StartPixel + Environment.NewLine;
            calibrationString += "c4 stop pixel: " + calibrationData.CameraSettings.C4StopPixel + Environment.NewLine;
            calibrationString += "baseline offset: " + calibrationData.CameraSettings.BaselineOffset + Environment.NewLine;
            calibrationString += "trigger threshold: " + calibrationData.CameraSettings.TriggerThreshold + Environment.NewLine;


            calibrationString += Environment.NewLine + "[Plane 1 Settings]" + Environment.NewLine;
            calibrationString += "p1 width: " + calibrationData.Plane1Settings.P1Width + Environment.NewLine;
            calibrationString += "p1 height: " + calibrationData.Plane1Settings.P1Height + Environment.NewLine;
            calibrationString += "x origin: " + calibrationData.Plane1Settings.XOrigin + Environment.NewLine;


            calibrationString += Environment.NewLine + "[Plane 3 Settings]" + Environment.NewLine;

            calibrationString += "p3 width: " + calibrationData.Plane3Settings.P3Width + Environment.NewLine;
            calibrationString += "p3 height: " + calibrationData.Plane3Settings.P3Height + Environment.NewLine;

            calibrationString += Environment.NewLine + "[Distance Settings]" + Environment.NewLine;
            calibrationString += "p1 - p2 distance: " + calibrationData.DistancesSettings.P1P2Distance + Environment.NewLine;
            calibrationString += "p2 - p3 distance: " + calibrationData.DistancesSettings.P2P3Distance + Environment.NewLine;

            calibrationString += Environment.NewLine + "[Max Object Sizes]" + Environment.NewLine;
            calibrationString += "baseball: " + calibrationData.MaxObjectSizeSettings.Baseball + Environment.NewLine;
            calibrationString += "basketball: " + calibrationData.MaxObjectSizeSettings.Basketball + Environment.NewLine;
            calibrationString += "golf: " + calibrationData.MaxObjectSizeSettings.Golf + Environment.NewLine;
            calibrationString += "soccer: " + calibrationData.MaxObjectSizeSettings.Soccer + Environment.NewLine;
            calibrationString += "hockey: " + calibrationData.MaxObjectSizeSettings.Hockey + Environment.NewLine;
            calibrationString += "football: " + calibrationData.MaxObjectSizeSettings.Football + Environment.NewLine;
            calibrationString += "other: " + calibrationData.MaxObjectSizeSettings.Other + Environment.NewLine;

            calibrationString += Environment.NewLine + "[Timeout Settings]" + Environment.NewLine;
            calibrationString += "same planet timeout in milliseconds: " + calibrationData.TimeoutSettings.SamePlaneTimeoutMilliseconds + Environment.NewLine;
            calibrationString += "full shot timeout in milliseconds: " + calibrationData.TimeoutSettings.FullShotTimeoutMilliseconds + Environment.NewLine;
            calibrationString += "camera sync in ticks: " + calibrationData.TimeoutSettings.CameraSyncInTicks + Environment.NewLine;

            calibrationString += Environment.NewLine + "[Ball Speed Settings]" + Environment.NewLine;
            calibrationString += "vertical angle scaler 0 - 50: " + calibrationData.BallSpeedSettings.VerticalAngleScaler050 + Environment.NewLine;
            calibrationString += "vertical angle scaler 50 - 75: " + calibrationData.BallSpeedSettings.VerticalAngleScaler5075 + Environment.NewLine;
            calibrationString += "vertical angle scaler 75 - 100: " + calibrationData.BallSpeedSettings.VerticalAngleScaler75100 + Environment.NewLine;
            calibrationString += "vertical angle scaler 100 - 125: " + calibrationData.BallSpeedSettings.VerticalAngleScaler100125 + Environment.NewLine;
            calibrationString += "vertical angle scaler 125 - 150: " + calibrationData.BallSpeedSettings.VerticalAngleScaler125150 + Environment.NewLine;
            calibrationString += "vertical angle scaler 150 - up: " + calibrationData.BallSpeedSettings.VerticalAngleScaler150Up + Environment.NewLine;


            calibrationString += "speed vector scaler 0 - 50: " + calibrationData.BallSpeedSettings.SpeedVectorScaler050 + Environment.NewLine;
            calibrationString += "speed vector scaler 50 - 75: " + calibrationData.BallSpeedSettings.SpeedVectorScaler5075 + Environment.NewLine;
            calibrationString += "speed vector scaler 75 - 100: " + calibrationData.BallSpeedSettings.SpeedVectorScaler75100 + Environment.NewLine;
            calibrationString += "speed vector scaler 100 - 125: " + calibrationData.BallSpeedSettings.SpeedVectorScaler100125 + Environment.NewLine;
            calibrationString += "speed vector scaler 125 - 150: " + calibrationData.BallSpeedSettings.SpeedVectorScaler125150 + Environment.NewLine;
            calibrationString += "speed vector scaler 150 - up: " + calibrationData.BallSpeedSettings.SpeedVectorScaler150Up + Environment.NewLine;


            calibrationString += "tracks speed adjustor: " + calibrationData.BallSpeedSettings.TracksSpeedAdjustor + Environment.NewLine;


            calibrationString += Environment.NewLine + "[Putting Settings]" + Environment.NewLine;
            calibrationString += "roll p1 max height: " + calibrationData.PuttingSettings.RollP1MaxHeight + Environment.NewLine;
            calibrationString += "roll p2 max height: " + calibrationData.PuttingSettings.RollP2MaxHeight + Environment.NewLine;
            calibrationString += "roll max velocity: " + calibrationData.PuttingSettings.RollMaxVelocity + Environment.NewLine;

            calibrationString += Environment.NewLine + "[Camera 1 Cal Data]" + Environment.NewLine;
            calibrationString += "num curve points: " + calibrationData.Camera1CalData.NumCameraCurvePoints + Environment.NewLine;
            // Each camera lists NumCameraCurvePoints pixel and angle pairs, read from CameraCurve
            // by index. That count must not exceed the number of curve entries, or ElementAt
            // throws, and entries beyond the count are left out.
            for (var i = 0; i < calibrationData.Camera1CalData.NumCameraCurvePoints; i++)
            {
                calibrationString += "[: " + calibrationData.Camera1CalData.CameraCurve.ElementAt(i).FPixel + "] [" +
                                     calibrationData.Camera1CalData.CameraCurve.ElementAt(i).FAngle + "]" +
                                     Environment.NewLine;
            }
            
            calibrationString += Environment.NewLine + "[Camera 2 Cal Data]" + Environment.NewLine;
            calibrationString += "num curve points: " + calibrationData.Camera2CalData.NumCameraCurvePoints + Environment.NewLine;
            for (var i = 0; i < calibrationData.Camera2CalData.NumCameraCurvePoints; i++)
            {
                calibrationString += "[: " + calibrationData.Camera2CalData.CameraCurve.ElementAt(i).FPixel + "] [" +
                                     calibrationData.Camera2CalData.CameraCurve.ElementAt(i).FAngle+ "]" +
                                     Environment.NewLine;
            }

            calibrationString += Environment.NewLine + "[Camera 3 Cal Data]" + Environment.NewLine;
            calibrationString += "num curve points: " + calibrationData.Camera3CalData.NumCameraCurvePoints + Environment.NewLine;
            for (var i = 0; i < calibrationData.Camera3CalData.NumCameraCurvePoints; i++)
            {
                calibrationString += "[: " + calibrationData.Camera3CalData.CameraCurve.ElementAt(i).FPixel + "] [" +
                                     calibrationData.Camera3CalData.CameraCurve.ElementAt(i).FAngle + "]" +
                                     Environment.NewLine;
            }

            calibrationString += Environment.NewLine + "[Camera 4 Cal Data]" + Environment.NewLine;
            calibrationString += "num curve points: " + calibrationData.Camera4CalData.NumCameraCurvePoints + Environment.NewLine;
            for (var i = 0; i < calibrationData.Camera4CalData.NumCameraCurvePoints; i++)
            {
                calibrationString += "[: " + calibrationData.Camera4CalData.CameraCurve.ElementAt(i).FPixel + "] [" +
                                     calibrationData.Camera4CalData.CameraCurve.ElementAt(i).FAngle + "]" +
                                     Environment.NewLine;
            }

            return calibrationString;
        }


        /// <summary>
        /// Lists each floor marker distance and then each wall marker distance, one per line, and
        /// ends with the pre-calibration's own calibration data in the same layout as the system
        /// one; empty marker lists leave just the headings.
        /// </summary>
        public static string GetPreCalibrationString(PreCalibrationData preCalibration)
        {


            var preCalibString = "";
            
            preCalibString += "Floor Markers:" + Environment.NewLine;

            foreach (var floorMarker in preCalibration.FloorMarkers)
            {
                preCalibString += $"{floorMarker.Distance}" + Environment.NewLine;
            }
            
            preCalibString += "Wall Markers:" + Environment.NewLine;
            
            foreach (var wallMarker in preCalibration.WallMarkers)
            {
                preCalibString += $"{wallMarker.Distance}" + Environment.NewLine;
            }

            preCalibString += GetCalibrationString(preCalibration.CalibrationData); 
         
            return preCalibString;
        }
        #endregion


        /// <summary>
        /// Goes through the constructor, so DateTime and Title are recomputed and validation errors
        /// start empty. The calibration and manufacturing messages are shared by reference, not
        /// copied, so editing a serial on the clone also changes the original.
        /// </summary>
        public object Clone()
        {
            return new BackupCalibrationInfo(this.FilePath, this.BackupSource, 
                this.SystemCalibrationData,this.PreCalibrationData,this.IsActiveBackup, this.CalibrationStatus, this.ManufacturingInfo);
        }

    }
}
