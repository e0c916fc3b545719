using Torbenia.LineScan.LineView.Core;
using Prism.Events;
using Prism.Mvvm;
using System.ComponentModel;

namespace Torbenia.LineScan.LineView.Modules.MatCalibrationAndCamAlign.ViewModels
{
    /// <summary>
    /// Base class for view model viewing in a region
    /// </summary>
    public class IStepperStepBaseViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// The class implements INotifyPropertyChanged, so binding subscribes to this event
        /// through that interface.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public IStepperStepBaseViewModel()
        {
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Blank property names are dropped rather than raised, so this helper never signals
            // "all properties changed".
            if (PropertyChanged != null && !string.IsNullOrWhiteSpace(propertyName))
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
