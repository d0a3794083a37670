// Stand-in for the LED power state service's client. The device whose lights would switch is not
// here: each request is written to the log with RzLogger.
using Ixtelin.Synapse3.Logging;

namespace Contract.LedPowerStateLib
{
    public class LedPowerStateClient
    {
        public void Set(LedPowerState state)
        {
            RzLogger.WriteLogs("LedPowerState, handle " + state.Device.Handle + ", state " + state.State);
        }
    }
}
