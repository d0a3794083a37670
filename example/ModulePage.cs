// Example host: the module page that the host shows in its "pluginContent"; its tabs hold the
// controls.
using Ixtelin.Synapse3.Common;
using System.Windows.Controls;

namespace Ixtelin.Synapse3.ElsaControls.Example
{
    public class ModulePage : TabControl, CommonNavigationalPropertiesInterface
    {
        public int SelectedTab
        {
            get => SelectedIndex;
            set => SelectedIndex = value;
        }
    }
}
