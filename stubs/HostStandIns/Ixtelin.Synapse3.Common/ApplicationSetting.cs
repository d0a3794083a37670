// Stand-in for the host program's settings: one object in memory that the host fills at start.
using Contract.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Ixtelin.Synapse3.Common
{
    public class ApplicationSetting
    {
        /// <summary>
        /// The one settings object; the same one GetApplicationSettingInstance returns.
        /// </summary>
        public static ApplicationSetting _instance = new ApplicationSetting();

        public static ApplicationSetting GetApplicationSettingInstance()
        {
            return _instance;
        }

        /// <summary>
        /// The device whose page is shown.
        /// </summary>
        public DeviceInfo CurrentDevice { get; set; }
        public ObservableCollection<Device> PlugedDevices { get; } = new ObservableCollection<Device>();
        public List<InstalledModule> OptionalInstalledModules { get; } = new List<InstalledModule>();
        public bool IsAdvanceLightingTutorial { get; set; }
        public bool IsBasicMode { get; set; }
        public Guid SelectedLightingPac { get; set; }
        public string CurrentCulture { get; set; } = "en-US";
        public Dictionary<string, string> EnglishDictionary { get; } = new Dictionary<string, string>();
        public Dictionary<string, string> OthersDictionary { get; } = new Dictionary<string, string>();
    }
}
