// Stand-in for the host program's tabs of the device page.
namespace Ixtelin.Synapse3.ElsaStore
{
    public enum ElsaTabs
    {
        LightingEffects
    }
}
