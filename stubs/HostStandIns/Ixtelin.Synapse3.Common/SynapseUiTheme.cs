// Stand-in for the host program's UI themes.
namespace Ixtelin.Synapse3.Common
{
    public enum SynapseUiTheme
    {
        Dark,
        Light
    }
}
