// Stand-in for the Windows API Code Pack's PowerManager (no package of it is served here): the
// display's power state, which whoever plays the system sets.
using System;

namespace Microsoft.WindowsAPICodePack.ApplicationServices
{
    public static class PowerManager
    {
        private static bool _isMonitorOn = true;

        /// <summary>
        /// The display turned on or off.
        /// </summary>
        public static event EventHandler IsMonitorOnChanged;

        public static bool IsMonitorOn
        {
            get => _isMonitorOn;
            set
            {
                if (_isMonitorOn != value)
                {
                    _isMonitorOn = value;
                    IsMonitorOnChanged?.Invoke(null, EventArgs.Empty);
                }
            }
        }
    }
}
