// Stand-in for the host program's helpers: language and theme events, device copies, paths and
// the localized effect names.
using Contract.Common;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Ixtelin.Synapse3.Common
{
    public static class UtilityFunctions
    {
        /// <summary>
        /// The user picked another language.
        /// </summary>
        public static event Action LanguageChange;

        /// <summary>
        /// The user picked another theme.
        /// </summary>
        public static event Action<SynapseUiTheme> ThemeChange;

        /// <summary>
        /// The host's modules: code and number.
        /// </summary>
        public static Dictionary<string, int> pluginListDictionary = new Dictionary<string, int>
        {
            { "SYNAPSE", 0 },
            { Constants.IXTELIN_CHROMA_MODULE, 21 }
        };

        /// <summary>
        /// The host would save ApplicationSetting here; the stand-in keeps it in memory only.
        /// </summary>
        public static void UpdateSetting()
        {
        }

        /// <summary>
        /// A plain Device with the same fields, as the services take it.
        /// </summary>
        public static Device ConvertDevice(Device device)
        {
            return new Device
            {
                Edition_ID = device.Edition_ID,
                Firmware_Version = device.Firmware_Version,
                Handle = device.Handle,
                Layout = device.Layout,
                Name = device.Name,
                Product_ID = device.Product_ID,
                Serial_Number = device.Serial_Number,
                SKU_ID = device.SKU_ID,
                Type = device.Type,
                Vendor_ID = device.Vendor_ID
            };
        }

        public static string GetBaseDirectoryPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Whether the Connect app runs beside the host; the stand-in host has none.
        /// </summary>
        public static bool IsConnectAppAvailable()
        {
            return false;
        }

        /// <summary>
        /// The effect's name in the current language: the string resource whose key is the effect
        /// name with its first letter upper case ("Whitelight"), or "SpectrumCycling" for Spectrum.
        /// </summary>
        public static string GetLocalizedValue(EffectType effectType)
        {
            string key = effectType == EffectType.Spectrum ? "SpectrumCycling" : UppercaseFirst(effectType.ToString().ToLowerInvariant());
            return Application.Current.TryFindResource(key) as string;
        }

        public static string UppercaseFirst(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return string.Empty;
            }
            return char.ToUpperInvariant(text[0]) + text.Substring(1);
        }

        /// <summary>
        /// The folder of the user's UI settings files: the host program's own folder.
        /// </summary>
        public static string GetUISettingsPath()
        {
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');
        }
    }
}
