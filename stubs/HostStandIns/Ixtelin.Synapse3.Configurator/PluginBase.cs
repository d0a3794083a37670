// Stand-in for the base class of the host program's plug-ins.
using System.Windows.Controls;

namespace Ixtelin.Synapse3.Configurator.Plugins
{
    public abstract class PluginBase
    {
        /// <summary>
        /// The plug-in's page.
        /// </summary>
        public abstract ContentControl GetUiContent();
    }
}
