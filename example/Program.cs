// Example host: plays the host program's part for the controls, and no more. WPF runs on Windows
// only, so it starts there alone.
using Contract.Common;
using Contract.LedPowerSettingsLib;
using Contract.LightingEffectsLib;
using DynamicTabMenuControl;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.ElsaStore;
using Ixtelin.Synapse3.ElsaViewModel;
using Ixtelin.Synapse3.Model;
using Ixtelin.Synapse3.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Ixtelin.Synapse3.ElsaControls.Example
{
    public static class Program
    {
        /// <summary>
        /// WPF builds its windows and controls only on a single-threaded apartment thread; without
        /// this attribute, creating the Window throws.
        /// </summary>
        [STAThread]
        public static void Main()
        {
            // Creating the Application sets Application.Current, which LightingStore.LoadEffects
            // and UtilityFunctions.GetLocalizedValue look up through TryFindResource, so it must
            // come before the store is first touched.
            var app = new Application();
            // The strings are merged before LightingStore.GetInstance is first read, further down,
            // because the store's constructor builds its localized effect names once; without them
            // every name, "None" included, would be null.
            app.Resources.MergedDictionaries.Add(new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Strings/StringResources.en-US.xaml")
            });

            // The host's settings: a cooler shown, a keyboard beside it, both lighting-capable.
            var cooler = new DeviceInfo { Name = "Cooler", Product_ID = 3893, Edition_ID = 1, Handle = 1 };
            // Handles must differ between devices, since the profile and power-settings clients
            // key their static dictionaries by handle.
            var keyboard = new DeviceInfo { Name = "Keyboard", Product_ID = 600, Edition_ID = 1, Handle = 2 };
            ApplicationSetting settings = ApplicationSetting.GetApplicationSettingInstance();
            settings.CurrentCulture = "en-US";
            settings.CurrentDevice = cooler;
            settings.PlugedDevices.Add(cooler);
            settings.PlugedDevices.Add(keyboard);
            settings.OptionalInstalledModules.Add(new InstalledModule { Name = Constants.IXTELIN_CHROMA_MODULE });
            settings.EnglishDictionary["ChromaAppRunning"] = "{0} is driving the lighting.";
            // DeviceInstances is keyed by Product_ID, so GetDeviceInstance finds these by product
            // and gives an unknown product a non-lighting instance; the cooler's list is every
            // EffectType name lower-cased ("WhiteLight" becomes "whitelight").
            DeviceHelper.DeviceInstances[cooler.Product_ID] = new DeviceInstance
            {
                IsChromaEnabled = true,
                SupportedEffects = Enum.GetNames(typeof(EffectType)).Select(x => x.ToLowerInvariant()).ToList(),
                WaveDirection = WaveDirection.CircularClockAntiClock,
                ShowRainbowColor = true
            };
            // With both devices, GetSupportedEffects intersects the two lists: the cooler's
            // thirteen names meet the keyboard's four, leaving breathing, static, spectrum and
            // wave.
            DeviceHelper.DeviceInstances[keyboard.Product_ID] = new DeviceInstance
            {
                IsChromaEnabled = true,
                SupportedEffects = { "breathing", "static", "spectrum", "wave" },
                WaveDirection = WaveDirection.LeftRight
            };
            // The client's dictionary is static, so any later lookup of handle 1 returns this same
            // Profile object.
            ProfileStore.GetInstance.SelectedProfile = new ProfileControllerClient().GetActiveProfileByDeviceHandle(cooler.Handle);
            // This first use of GetInstance constructs the store; since SelectedLightingPac is
            // still Guid.Empty, LoadLightPacs will pick the first pac, "Evening".
            LightingStore.GetInstance.LightPacs.Add(new LightingEffects { Guid = Guid.NewGuid(), Effect = "custom", Name = "Evening" });
            LightingStore.GetInstance.LightPacs.Add(new LightingEffects { Guid = Guid.NewGuid(), Effect = "custom", Name = "Match" });
            // A first run, with one app driving the lighting, and the cooler's power settings as
            // the service holds them from an earlier session (idle time in seconds).
            settings.IsAdvanceLightingTutorial = true;
            // RunningApps is static and shared; GetRunningChromaApps hands out a copy of it, so
            // callers cannot change this list.
            ChromaSDKClient.RunningApps.Add("Racing game");
            // Stored under handle 1, so GetByDeviceHandle for the cooler returns this object
            // rather than a fresh all-off default.
            new LedPowerSettingsClient().Set(new LedPowerSettings { Device = UtilityFunctions.ConvertDevice(cooler), DisplayState = 1, IdleState = 1, IdleStateValue = 120 });

            // The device page: lighting, cooling and monitor tabs.
            var lightingViewModel = new DeviceLightingViewModel();
            var combined = new CombinedLightingEffectsControl { DataContext = lightingViewModel };
            var lighting = new LightingControl { DataContext = lightingViewModel };
            var curve = new FanPumpCurveViewModel();
            for (int i = 0; i < 9; i++)
            {
                // Nine points with i passed as the second argument: x rises by 60 and y falls by
                // 35 each step, from (0, 330) at i = 0 to (480, 50) at i = 8.
                curve.SetPoint(new Point(i * 60, 330 - i * 35), i);
            }
            var page = new ModulePage();
            page.Items.Add(new TabItem { Header = "Lighting", Content = new StackPanel { Children = { combined, lighting } } });
            page.Items.Add(new TabItem { Header = "Cooling", Content = new FanPumpModeControl { DataContext = curve } });
            page.Items.Add(new TabItem { Header = "Monitor", Content = new StackPanel { Children = { new HardwareMonitorControl(), new BrightnessControl() } } });

            // The host's modules in its tab menu; home is shown.
            var tabMenuVM = new TabMenuVM();
            foreach (string code in new[] { "SYNAPSE", Constants.IXTELIN_CHROMA_MODULE, Constants.IXTELIN_CHROMABROADCASTER_MODULE })
            {
                tabMenuVM.GetAllPlugins.Add(new PluginModel { Name = code, PluginCode = code, Type = code });
            }
            // Index 0 is the "SYNAPSE" entry, the first code in the array above.
            tabMenuVM.CurentPlugin = tabMenuVM.GetAllPlugins[0];
            var tabMenu = new TabMenu { DataContext = tabMenuVM };
            var pluginContent = new ContentControl { Content = page };
            var root = new DockPanel();
            DockPanel.SetDock(tabMenu, Dock.Top);
            root.Children.Add(tabMenu);
            root.Children.Add(pluginContent);
            var window = new Window { Title = "Lighting and cooling controls", Width = 800, Height = 700, Content = root };
            // A window built in code has no name scope of its own, and RegisterName needs one;
            // with it, FindName on the window can resolve both names.
            NameScope.SetNameScope(window, new NameScope());
            window.RegisterName("MainTabMenu", tabMenu);
            window.RegisterName("pluginContent", pluginContent);

            // What the host does: load the controls as it builds the page, then, once the page is
            // shown, hand them the device's lighting model, which makes both load the device.
            combined.OnLoad();
            lighting.OnLoad();
            window.Loaded += (sender, e) =>
            {
                // Setting this in Loaded, not before, makes the model arrive only after the window
                // is shown, after both OnLoad calls.
                lightingViewModel.LightingModel = new LightingModel
                {
                    GlobalQuickEffects = new LightingEffects { Effect = "breathing", Colors = { new RzColor { Green = 255 }, new RzColor { Red = 255 } } },
                    PumpQuickEffects = new LightingEffects { Effect = "static", RegionId = 4, Colors = { new RzColor { Blue = 255 } } },
                    FanQuickEffects = new LightingEffects { Effect = "wave", RegionId = 2147483649, Direction = "clock" }
                };
            };
            // Run shows the window and blocks until it closes.
            app.Run(window);
        }
    }
}
