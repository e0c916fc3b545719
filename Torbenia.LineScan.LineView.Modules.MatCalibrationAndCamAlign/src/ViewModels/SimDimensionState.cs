/*
 * Holds five simulation dimensions as plain doubles, each starting at zero and raising a change
 * notice through SetProperty only when a new value differs from the stored one.
 */
using Torbenia.LineScan.LineView.Core;
using Prism.Mvvm;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    /// <summary>
    /// No setter checks its value, so zero, negative or NaN dimensions are stored and announced
    /// exactly as given, and the class holds them without deriving anything from them.
    /// </summary>
    public sealed class SimDimensionState : BindableBase, ISimDimensionState
    {
        private double _boothWidth;
        private double _boothHeight;
        private double _gimbalRecessDepth;
        private double _p1p2Distance;
        private double _p2p3Distance;

        public double BoothWidth
        {
            get => _boothWidth;
            set => SetProperty(ref _boothWidth, value);
        }

        public double BoothHeight
        {
            get => _boothHeight;
            set => SetProperty(ref _boothHeight, value);
        }

        public double GimbalRecessDepth
        {
            get => _gimbalRecessDepth;
            set => SetProperty(ref _gimbalRecessDepth, value);
        }

        public double P1P2Distance
        {
            get => _p1p2Distance;
            set => SetProperty(ref _p1p2Distance, value);
        }

        public double P2P3Distance
        {
            get => _p2p3Distance;
            set => SetProperty(ref _p2p3Distance, value);
        }
    }
}
