// Stand-in for the host program's contract of a module page that has tabs.
namespace Ixtelin.Synapse3.Common
{
    public interface CommonNavigationalPropertiesInterface
    {
        int SelectedTab { get; set; }
    }
}
