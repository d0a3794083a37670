// Stand-in for the host program's navigation store: the selected tab, and the requests in flight
// that the host would show a busy mark for (the stand-in logs them).
using Ixtelin.Synapse3.Logging;

namespace Ixtelin.Synapse3.ElsaStore
{
    public class NavigationStore
    {
        private static NavigationStore _instance;

        public static NavigationStore GetInstance => _instance ?? (_instance = new NavigationStore());

        public ElsaTabs SelectedTabIndex { get; set; }

        public void Start(RequestType request)
        {
            RzLogger.WriteLine("Request started: " + request);
        }

        public void Stop(RequestType request)
        {
            RzLogger.WriteLine("Request ended: " + request);
        }
    }
}
