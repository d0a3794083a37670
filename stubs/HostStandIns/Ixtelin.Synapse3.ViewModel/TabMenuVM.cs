// Stand-in for the view model of the host program's tab menu: its modules and the one shown.
using Ixtelin.Synapse3.Model;
using System.Collections.Generic;

namespace Ixtelin.Synapse3.ViewModel
{
    public class TabMenuVM
    {
        public PluginModel CurentPlugin { get; set; }
        public List<PluginModel> GetAllPlugins { get; } = new List<PluginModel>();
    }
}
