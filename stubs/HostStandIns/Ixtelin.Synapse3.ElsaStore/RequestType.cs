// Stand-in for the host program's kinds of request that the navigation store tracks.
namespace Ixtelin.Synapse3.ElsaStore
{
    public enum RequestType
    {
        DeviceAssignAction
    }
}
