/*
 * Handles entering and leaving the tilt step, and on exit derives an initial calibration curve for
 * the selected camera. StepEntered recomputes the target pixel, applies the zoom and annotations
 * for it, then starts looping. StepExited runs the calibration from the line data last copied into
 * G3LSAln, then stops looping. The calibration finds the single peak near the target and converts
 * its pixel to an angle with CalAngle. It then shifts the whole camera curve so that pixel maps to
 * the expected middle angle, and publishes the shifted curve.
 */
using Torbenia.G3Ls;
using Torbenia.LineScan.LineView.Core;
using Google.Protobuf.Collections;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    public partial class TiltAlignmentStepViewModel
    {
        public void StepEntered()
        {
            // The target has to be computed first because ZoomToPixel and AddAnnotations both read
            // it. If the recomputation is skipped or fails, the previous TargetCenterPixelX stays
            // in use.
            UpdateCenterPixelValueFromCameraChanged(this._cameraSelection);
            ZoomToPixel(TargetCenterPixelX);
            AddAnnotations(TargetCenterPixelX);

            // Setting Looping publishes the loop request and lets incoming raw frames reach
            // ParseRawG3lsData.
            Looping = true;
            LoopStateString = "STOP";
        }

        public void StepExited()
        {
            // Runs before Looping is cleared, so an exception from it (for example, a peak count
            // other than one) leaves Looping true.
            RunInitialCalibration();


            Looping = false;
            LoopStateString = "START";

        }

        public void CleanStep()
        {
            DebugViewVisible = false;
        }

        private void RunInitialCalibration()
        {
            // Missing calibration data or camera settings give 0. The integers are divided by 100
            // before use, so 1250 becomes 12.5.
            int cameraPreCalVLO = _preCalibrationData.CalibrationData?.CameraSettings?.VLO ?? 0;
            int cameraPreCalHLO = _preCalibrationData.CalibrationData?.CameraSettings?.HLO ?? 0;

            double PreCalVLODouble = cameraPreCalVLO / 100d;
            double preCalHLODouble = cameraPreCalHLO / 100d;

            // Expected angle at the middle position, computed from booth geometry and the
            // pre-calibration offsets, with 0 as the last argument.
            // UpdateCenterPixelValueFromCameraChanged passes the same inputs to
            // FloorMarkerPeakPredictedPixel.
            double xMiddleAngle = G3LSCalibration.CalculateFloorMarkerAngle(this._state.BoothWidth, this._state.BoothHeight, this._state.GimbalRecessDepth, preCalHLODouble, PreCalVLODouble, 0);

            RunCameraInitialCalibration(PreCalVLODouble, preCalHLODouble, xMiddleAngle, _cameraSelection);

        }
        private void RunCameraInitialCalibration(double PreCalVLODouble, double preCalHLODouble, double xMiddleAngle, CameraSelection camSelection)
        {
            // If the selection matches no case, lineData and the curve stay empty.
            int foundPixel = 0;
            int[] lineData = new int[0];
            RepeatedField<CalCurvePoint> cameraCurvePoints = new RepeatedField<CalCurvePoint>();

            switch (camSelection)
            {
                case CameraSelection.Camera1:
                    lineData = G3LSAln.Cam1.LineData;
                    cameraCurvePoints = this._preCalibrationData.CalibrationData.Camera1CalData.CameraCurve;

                    break;
                case CameraSelection.Camera2:
                    lineData = G3LSAln.Cam2.LineData;
                    cameraCurvePoints = this._preCalibrationData.CalibrationData.Camera2CalData.CameraCurve;
                    break;
                case CameraSelection.Camera3:
                    lineData = G3LSAln.Cam3.LineData;
                    cameraCurvePoints = this._preCalibrationData.CalibrationData.Camera3CalData.CameraCurve;
                    break;
                case CameraSelection.Camera4:
                    lineData = G3LSAln.Cam4.LineData;
                    cameraCurvePoints = this._preCalibrationData.CalibrationData.Camera4CalData.CameraCurve;
                    break;
                default:
                    break;
            }

            // Searches the same window, target ±50, that AddAnnotations sets.
            ObservableCollection<G3LSCalibration.Peak> peaks = G3LSCalibration.FindAllPeaks(TargetCenterPixelX - 50, TargetCenterPixelX + 50, lineData);

            // Exactly one peak is required. When the debug view is visible, the target pixel is
            // used instead. Otherwise the exception numbers cameras from 1 by adding 1 to the enum
            // value.
            if (peaks.Count == 1)
            {
                foundPixel = peaks.ElementAt(0).Pixel;
            }
            else if (DebugViewVisible)
            {
                foundPixel = TargetCenterPixelX;
            }
            else if (peaks.Count != 1)
            {
                throw new InvalidOperationException(String.Format("Camera {0} found {1} peaks. Expected 1 peak", ((int)camSelection) + 1, peaks.Count));
            }

            RepeatedField<CalCurvePoint> newPoints = new RepeatedField<CalCurvePoint>();
            // This is the angle the current curve gives at the found pixel. The offset
            // xMiddleAngle minus that angle is added to every point, so the new curve maps the
            // found pixel to xMiddleAngle. For example, a curve reading 3.0 with a middle angle of
            // 2.5 gives an offset of -0.5 for every FAngle.
            double yCorrectAngle = CalAngle(foundPixel, cameraCurvePoints);

            double xCorrectAngle;
            xCorrectAngle = xMiddleAngle - yCorrectAngle;

            // New points keep each pixel and only shift the angle. The points are built into a new
            // collection, and cameraCurvePoints is not written to.
            foreach (CalCurvePoint pt in cameraCurvePoints)
            {
                double correctedAngle = pt.FAngle + xCorrectAngle;
                CalCurvePoint pxPoint = new CalCurvePoint();
                pxPoint.FPixel = pt.FPixel;
                pxPoint.FAngle = correctedAngle;
                newPoints.Add(pxPoint);
            }

            // The published data carries only the selected camera's shifted curve.
            G3LSCalibration.InitialCalibrationData data = new G3LSCalibration.InitialCalibrationData();
            
            G3LSCalibration.InitialCalibrationData.CalCurveAndCamera calCurveAndCam;
            calCurveAndCam.cameraSelection = camSelection;
            calCurveAndCam.calCurvePoints = newPoints;
            data.AddCalCurveAndCamera(calCurveAndCam);
            
            _eventAggregator.GetEvent<Core.Events.NewInitialCalibrationDataReadyForSteps>().Publish(data);
        }

        /// <summary>
        /// Piecewise-linear interpolation that expects at least two points in ascending FPixel
        /// order. The loop stops at the first point whose pixel exceeds dPixel, and the angle is
        /// interpolated between that point and the one before it. Below the first point, or at or
        /// past the last, the first two or last two points are extrapolated. For points (100,10)
        /// and (200,20): pixel 150 gives i=1 and 15, while pixel 250 gives i=nNum and
        /// 10+150*10/100=25.
        /// </summary>
        private double CalAngle(double dPixel, RepeatedField<CalCurvePoint> calPoints)
        {
            int i = 0;
            double dAngle;

            int nNum = calPoints.Count;

            for (i = 0; i < nNum; i++)
            {
                if (calPoints[i].FPixel > dPixel)
                    break;
            }

            if (i == 0)
            {
                dAngle = calPoints[0].FAngle + (dPixel - calPoints[0].FPixel)
                    * (calPoints[1].FAngle - calPoints[0].FAngle)
                    / (calPoints[1].FPixel - calPoints[0].FPixel);
            }
            else if (i == nNum)
            {
                dAngle = calPoints[nNum - 2].FAngle + (dPixel - calPoints[nNum - 2].FPixel)
                    * (calPoints[nNum - 1].FAngle - calPoints[nNum - 2].FAngle)
                    / (calPoints[nNum - 1].FPixel - calPoints[nNum - 2].FPixel);
            }
            else
            {
                dAngle = calPoints[i - 1].FAngle + (dPixel - calPoints[i - 1].FPixel)
                    * (calPoints[i].FAngle - calPoints[i - 1].FAngle)
                    / (calPoints[i].FPixel - calPoints[i - 1].FPixel);
            }

            return dAngle;
        }
    }
}
