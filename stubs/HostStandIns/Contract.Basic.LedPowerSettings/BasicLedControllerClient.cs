// Stand-in for the basic-mode LED controller service's client; the controls only create it.
namespace Contract.Basic.LedPowerSettings
{
    public class BasicLedControllerClient
    {
    }
}
