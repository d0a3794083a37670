// Stand-in for the host program's record of an optional module the user installed.
namespace Ixtelin.Synapse3.Common
{
    public class InstalledModule
    {
        public string Name { get; set; }
    }
}
