// Stand-in for the host program's plug-in host. The stand-in host loads no plug-ins, so it finds
// none.
namespace Ixtelin.Synapse3.Configurator
{
    public class RzConfiguratorHost
    {
        /// <summary>
        /// The real host loads the plug-ins found in the folder.
        /// </summary>
        public void Initialize(string baseDirectory)
        {
        }

        /// <summary>
        /// The loaded plug-in with this code, or null when there is none.
        /// </summary>
        public object GetPlugin(string pluginCode)
        {
            return null;
        }
    }
}
