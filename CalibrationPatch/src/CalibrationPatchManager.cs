/*
 * Reads the system calibration from a line-scan hub plugin, changes a few fields that hold
 * particular values, then writes the data back and checks it. The plugin is created and
 * initialized in the constructor, so every other method relies on the constructor having
 * succeeded. Each patch method takes the calibration data and returns it, so callers chain them
 * before passing the result to SaveCalibrationData. Saving writes to the hub, reads the data back,
 * compares the two, and only on a match writes the ini file and the PC backup.
 */
using System;
using TortaNex.Core.Interfaces;
using TortaNex.Core.Models;
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using G3LS_Plugin;
using System.IO;
using System.Configuration;

namespace CalibrationPatch
{
    public class CalibrationPatchManager
    {
        private IG3lsHubMethods _hubInterface;
        private CalibrationPatchLogger _logger;

        public CalibrationPatchManager(Microsoft.Extensions.Logging.ILogger logger)
        {
            // The cast requires the caller to pass a CalibrationPatchLogger; any other ILogger
            // throws InvalidCastException here, before the plugin is created.
            _logger = (CalibrationPatchLogger)logger;
            // Shot throttling and the swing-shot requirement are turned off and the game type is
            // left unknown. The endpoint comes from the HandlerEndpoint app setting, which is null
            // if that key is missing.
            IShotHandlerOptions options = new ShotHandlerOptions()
            {
                ThrottleShotDetection = false,
                SwingHandlerShotsAllowedRequired = false,
                GameType = GameType.Unknown,
                HandlerEndpoint = ConfigurationManager.AppSettings["HandlerEndpoint"],
            };

            _hubInterface = new Gen3LineScanPlugin(_logger, options);
            // Initialization happens here, so IsInitialized, which GetSystemCalibrationData
            // checks, reflects this call.
            _hubInterface.Initialize(true);
        }

        public CalibrationData ApplyMinPixelThresholdPatch(CalibrationData inputCalibrationData)
        {
            CalibrationData outputCalibrationData = inputCalibrationData;
            // Either field being 5 is enough to set both fields to 4. For example,
            // TriggerThreshold 5 with MinPixelLength 3 becomes 4 and 4, while 6 and 6 is left
            // unchanged.
            if (inputCalibrationData.CameraSettings.TriggerThreshold == 5 ||
                inputCalibrationData.CameraSettings.MinPixelLength == 5)
            {
                // The interpolated string is built before the assignments below, so it logs the
                // data as it was before the change.
                _logger.Log(
                    "Trigger Threshold of 5 was found - " +
                    $"updating to 4: {outputCalibrationData}");
                outputCalibrationData.CameraSettings.TriggerThreshold = 4;
                outputCalibrationData.CameraSettings.MinPixelLength = 4;
            }
            else
            {
                _logger.Log(
                    "TriggerThreshold and MinPixelLength were both 4 - " +
                    $"not updating any fields"
                );
            }
            return outputCalibrationData;
        }

        public CalibrationData ApplyHloVloPatch(CalibrationData inputCalibrationData)
        {
            CalibrationData outputCalibrationData = inputCalibrationData;
            // HLO and VLO are checked separately, so HLO 201 with VLO 100 changes only HLO to 396.
            if (inputCalibrationData.CameraSettings.HLO == 201)
            {
                _logger.Log(
                    "HLO of 201 was found - " +
                    "updating to 396");
                outputCalibrationData.CameraSettings.HLO = 396;
            }
            else
            {
                _logger.Log(
                    "HLO was not 201 " +
                    $"- not updating"
                );
            }

            if (inputCalibrationData.CameraSettings.VLO == 93)
            {
                _logger.Log(
                    "VLO of 93 was found - " +
                    "updating to 416"
                );
                outputCalibrationData.CameraSettings.VLO = 416;
            }
            else
            {
                _logger.Log(
                    "VLO was not 93 " +
                    $"- not updating"
                );
            }
            return outputCalibrationData;
        }

        public CalibrationData ApplyTracksSpeedAdjustorPatch(CalibrationData inputCalibrationData)
        {
            CalibrationData outputCalibrationData = inputCalibrationData;

            // The test is exact equality on doubles, so only a stored 0 or 1 becomes 0.97. A value
            // such as 0.98 is kept.
            if (inputCalibrationData.BallSpeedSettings.TracksSpeedAdjustor == 0.00 ||
                inputCalibrationData.BallSpeedSettings.TracksSpeedAdjustor == 1.00)
            {
                _logger.Log(string.Format(
                    "Adjusting TracksSpeedAdjustor from {0} to {1}",
                    inputCalibrationData.BallSpeedSettings.TracksSpeedAdjustor,
                    0.97));
                outputCalibrationData.BallSpeedSettings.TracksSpeedAdjustor = 0.97;
            }
            else
            {
                _logger.Log(string.Format(
                    "TracksSpeedAdjustor was not {0} or {1} - " +
                    "Not updating: keeping value {2}",
                    0.00,
                    1.00,
                    inputCalibrationData.BallSpeedSettings.TracksSpeedAdjustor));
            }
            return outputCalibrationData;
        }

        /// <summary>
        /// This overload replaces the value whatever it was. Program calls it only when a positive
        /// adjustorvalue argument was parsed.
        /// </summary>
        public CalibrationData ApplyTracksSpeedAdjustorPatch(CalibrationData inputCalibrationData, double NewAdjustorValue)
        {
            CalibrationData outputCalibrationData = inputCalibrationData;
            _logger.Log(string.Format(
                "Forced change: overwriting TracksSpeedAdjustor from {0} to {1}",
                inputCalibrationData.BallSpeedSettings.TracksSpeedAdjustor,
                NewAdjustorValue));
            outputCalibrationData.BallSpeedSettings.TracksSpeedAdjustor = NewAdjustorValue;

            return outputCalibrationData;
        }

        public void CreateOtherBinFilesIfDoesNotExist()
        {
            // The backup folder lies under the common application data folder. Only the existence
            // of the two file paths below is tested.
            var backupPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"EltaZa", @"G3LS", @"Calibration", @"FullCalBackup");
            var preCalBinFilePath = Path.Combine(backupPath, "PreCalibrationBackup.bin");
            var manufacturingInfoBinFilePath = Path.Combine(backupPath, "ManufacturingInfobackup.bin");
            // Each missing file leads to its own read from the hub and its own backup call, so if
            // one file is present only the other is fetched.
            if (!File.Exists(preCalBinFilePath))
            {
                _logger.Log("PreCalibrationBackup.bin not found - backing up to PC");
                PreCalibrationData hubPreCalibrationData = _hubInterface.RetrievePreCalibrationData(new RetrievePreCalibrationDataRequest()).PreCalibrationData;
                _hubInterface.BackupPreCalibrationToPc(hubPreCalibrationData);
            }
            if (!File.Exists(manufacturingInfoBinFilePath))
            {
                _logger.Log("ManufacturingInfo.bin not found - backing up to PC");
                ManufacturingInfo hubManufacturingInfo = _hubInterface.GetManufacturingInfo(new GetManufacturingInfoRequest()).ManufacturingInfo;
                _hubInterface.BackupManufacturingInfoToPc(hubManufacturingInfo);
            }
        }

        public void SaveCalibrationData(CalibrationData updatedCalibrationData)
        {
            _logger.Log($"Attempting to write calibration {updatedCalibrationData}");

            // The data is written and then read straight back. If the two differ, the exception is
            // thrown before the ini file and the PC backup are written, so neither of them gets
            // data the hub did not accept.
            _hubInterface.SetSystemCalibration(new SetSystemCalibrationRequest()
            {
                CalibrationData = updatedCalibrationData
            });

            CalibrationData responseCalibrationData = _hubInterface.GetSystemCalibration(new GetSystemCalibrationRequest()).CalibrationData;

            if (!responseCalibrationData.Equals(updatedCalibrationData))
            {
                throw new Exception($"Failed to save calibration. Attempted to write {updatedCalibrationData}, retrieved {responseCalibrationData}");
            }

            G3LSCalibration.SaveCalToIniFile(updatedCalibrationData, null);
            _hubInterface.BackupSystemCalibrationToPc(updatedCalibrationData);
        }

        /// <summary>
        /// Program calls this in a finally block, so the hub is shut down whether or not the
        /// patches succeed.
        /// </summary>
        public void Shutdown()
        {
            _hubInterface.Shutdown();
        }

        /// <summary>
        /// GetSystemCalibrationData is the only caller of this check.
        /// </summary>
        private void CheckIsInitialized()
        {
            if (!_hubInterface.IsInitialized)
            {
                throw new Exception("G3LS Plugin is not initialized");
            }
        }

        public CalibrationData GetSystemCalibrationData()
        {
            CheckIsInitialized();

            GetSystemCalibrationResponse res = _hubInterface.GetSystemCalibration(new GetSystemCalibrationRequest());
            // A response with no calibration data throws, so the patch methods are never given
            // null.
            if (res.CalibrationData == null)
            {
                throw new Exception("System Calibration is null");
            }

            return res.CalibrationData;
        }
    }
}
