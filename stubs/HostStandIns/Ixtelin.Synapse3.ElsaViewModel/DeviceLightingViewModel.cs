// Stand-in for the host program's view model of a device's lighting page.
using Ixtelin.Synapse3.Model;
using System.ComponentModel;

namespace Ixtelin.Synapse3.ElsaViewModel
{
    public class DeviceLightingViewModel : INotifyPropertyChanged
    {
        private LightingModel _lightingModel;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Setting a new model tells the controls to load the device again.
        /// </summary>
        public LightingModel LightingModel
        {
            get => _lightingModel;
            set
            {
                _lightingModel = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(LightingModel)));
            }
        }
    }
}
