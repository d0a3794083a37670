// Stand-in for the host program's profile store: the profile the user has selected.
using Contract.Common;

namespace Ixtelin.Synapse3.ElsaStore
{
    public class ProfileStore
    {
        private static ProfileStore _instance;

        public static ProfileStore GetInstance => _instance ?? (_instance = new ProfileStore());

        public Profile SelectedProfile { get; set; }
    }
}
