// Stand-in for the profile service's client: keeps each device's active profile in memory.
using System.Collections.Generic;

namespace Contract.Common
{
    public class ProfileControllerClient
    {
        private static readonly Dictionary<long, Profile> ActiveProfiles = new Dictionary<long, Profile>();

        /// <summary>
        /// The device's active profile; a device seen for the first time gets a default profile.
        /// </summary>
        public Profile GetActiveProfileByDeviceHandle(long handle)
        {
            lock (ActiveProfiles)
            {
                if (!ActiveProfiles.TryGetValue(handle, out Profile profile))
                {
                    profile = new Profile();
                    ActiveProfiles[handle] = profile;
                }
                return profile;
            }
        }
    }
}
