// Stand-in for the application service's event client. The service raises these events; no
// service stands behind the stand-in, so they never fire here.
using Contract.LightingEffectsLib;
using System;
using System.Threading.Tasks;

namespace Contract.Common
{
    public class ApplicationEventsClient
    {
        private static readonly ApplicationEventsClient Instance = new ApplicationEventsClient();

        public static ApplicationEventsClient getInstance()
        {
            return Instance;
        }

        /// <summary>
        /// A device's quick effect was changed elsewhere.
        /// </summary>
        public event Action<Device, LightingEffects> OnQuickEffectsChangedChanged;

        /// <summary>
        /// The set of apps that drive the lighting through the SDK changed.
        /// </summary>
        public event Func<Task> OnChromSDKAppUpdated;
    }
}
