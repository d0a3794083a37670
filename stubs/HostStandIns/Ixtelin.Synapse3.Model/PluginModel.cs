// Stand-in for the host program's entry of a module in its tab menu.
namespace Ixtelin.Synapse3.Model
{
    public class PluginModel
    {
        public string Name { get; set; }
        public string PluginCode { get; set; }
        public string Type { get; set; }
    }
}
