// Stand-in for the host program's record of a device (the current device of ApplicationSetting).
using Contract.Common;

namespace Ixtelin.Synapse3.Common
{
    public class DeviceInfo : Device
    {
    }
}
