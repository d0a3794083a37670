// Stand-in for Contract.Common.Profile of the lighting service's contract.
namespace Contract.Common
{
    /// <summary>
    /// A user profile that effects and power settings are saved in.
    /// </summary>
    public class Profile
    {
    }
}
