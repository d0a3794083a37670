/*
 * Lets the user edit lighting quick effects for three regions, global, pump and fan, each with its
 * own copy of every option control, looked up through a ControlDictionary keyed by region index. A
 * pick in a region's effect combo box goes through ComboBoxEffects_SelectionChanged, which shows
 * that effect's options, reuses or builds the LightingEffects object kept in regionEffects, and
 * sends it through ClientSetEffect on a background task. Handlers on color pickers, sliders,
 * toggles, the random-color checkbox, the preset list and the boost spinner find their region by
 * walking up the visual tree, change the stored effect and send it again. The user's last choices
 * live in a QuickEffectDefaults object, which the constructor reads from an XML file and
 * SaveUserDefaults writes back after each change. While code sets a control's value, that
 * control's handler is detached, so filling the panel doesn't send an effect.
 */
using Contract.Common;
using Contract.LightingEffectsLib;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.CustomColorControl;
using Ixtelin.Synapse3.DoubleValueControls;
using Ixtelin.Synapse3.ElsaModel;
using Ixtelin.Synapse3.ElsaStore;
using Ixtelin.Synapse3.ElsaViewModel;
using Ixtelin.Synapse3.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using Ixtelin.Synapse3.Model;

namespace Ixtelin.Synapse3.ElsaControls
{
    public partial class LightingEffectsControl : UserControl, ILightingEffectControl
    {
        #region variable-declaration  
        /// <summary>
        /// Keys shared by regionEffects, selectedEffects and the control dictionary. GetRegionIndex
        /// reads the region back from a Grid Tag, so these values must equal the tags on the three
        /// region Grids.
        /// </summary>
        private const int GlobalRegionIndex = -1;
        private const int PumpRegionIndex = 0;
        private const int FanRegionIndex = 1;

        /// <summary>
        /// The DeviceInfo last passed to SetAndLoadDevice. SetWaveDirectionToggle returns early
        /// while it is null, and the selection handler converts it to look up the device instance.
        /// </summary>
        private DeviceInfo objDevice;
        private ResourceDictionary res;
        /// <summary>
        /// The effect last shown or sent for each region. Each starts null, so the per-control
        /// handlers, which check for null, do nothing until AssignEffects or a combo selection has
        /// stored an effect.
        /// </summary>
        private Dictionary<int, Contract.LightingEffectsLib.LightingEffects> regionEffects = new Dictionary<int, Contract.LightingEffectsLib.LightingEffects>()
        {
            { GlobalRegionIndex, null },
            { PumpRegionIndex, null },
            { FanRegionIndex, null },
        };

        /// <summary>
        /// Unloaded sets this to null once the pending send is done; Loaded and OnLoad create a new
        /// client when they find it null.
        /// </summary>
        private LightingEffectsClient effectsClient;
        /// <summary>
        /// A single Device object kept for the control's lifetime. SetAndLoadDevice copies fields
        /// into it rather than replacing it, so effects that already hold this reference see the
        /// new values.
        /// </summary>
        private readonly Device deviceInfo;
        private ControlDictionary controlDictionary;
        /// <summary>
        /// Replaced on every send. Cancelling the previous source only stops a send whose task has
        /// not begun running yet.
        /// </summary>
        private CancellationTokenSource _setEffectTokenSource;
        /// <summary>
        /// The most recent send. Unloaded chains the client's disposal after this task.
        /// </summary>
        private Task _setEffectTask;
        /// <summary>
        /// Starts as an empty instance only so the serializer can take its type, then is replaced
        /// by the contents of QuickEffectUserValues.xml. Handlers update it and save it on every
        /// change.
        /// </summary>
        private readonly QuickEffectDefaults defaults;
        /// <summary>
        /// Overwritten by several methods, including the loop in BtnChroma_Click, so it holds
        /// whichever device was looked up last, not necessarily the current device.
        /// </summary>
        private DeviceInstance _deviceInstance;
        private readonly DeviceEventsClient _deviceEventsClient;

        /// <summary>
        /// Points at the preset collection built last by PopulatePresets; the Ambient branch
        /// repoints it at the collection bound to the region being shown.
        /// </summary>
        private ObservableCollection<SelectionPreset> _presets;

        /// <summary>
        /// Localized name of the effect last applied in each region. The selection handler compares
        /// it with the combo box value to choose between reusing the stored effect and building a
        /// new one from defaults.
        /// </summary>
        private Dictionary<int, string> selectedEffects = new Dictionary<int, string>()
        {
            { GlobalRegionIndex, String.Empty },
            { PumpRegionIndex, String.Empty },
            { FanRegionIndex, String.Empty },
        };

        /// <summary>
        /// Wave direction style shared by all three regions: "leftright", "updown",
        /// "clockanticlock", or empty when it must be read from the device again.
        /// SetCheckedWaveToggle turns it into a Direction string.
        /// </summary>
        private string directionType = string.Empty;
        private readonly NavigationStore _navigationStore;
        private readonly LightingStore _lightingStore;
        private readonly ProfileStore _profileStore;

        #endregion

        /// <summary>
        /// True only when at least two plugged devices are Chroma enabled and support the current
        /// global effect. For example, with the global effect "wave" and three devices of which two
        /// list wave, count ends at 2 and the result is true.
        /// </summary>
        public bool IsApplyAllEnabled
        {
            get
            {
                int count = 0;
                // While no global effect has been stored this is null, no device is counted and
                // the property stays false.
                Contract.LightingEffectsLib.LightingEffects effect = regionEffects[GlobalRegionIndex];

                foreach (var device in ApplicationSetting.GetApplicationSettingInstance().PlugedDevices)
                {
                    var devices = new List<Device>();
                    DeviceInstance instance = DeviceHelper.GetDeviceInstance(device);
                    devices.Add(device);
                    var plugInSupportedEffects = instance.SupportedEffects;
                    var supportedEffects = LightingEffectsList.Instance().GetSupportedEffects(devices);

                    // A device's own SupportedEffects list wins when it has any entries; otherwise
                    // the list looked up for that one device is used. Names are compared ignoring
                    // case.
                    var effectlist = plugInSupportedEffects.Any() ? plugInSupportedEffects : supportedEffects;
                    if (instance.IsChromaEnabled && effect != null)
                    {
                        if (effectlist.Any(p => string.Equals(p, effect.Effect, StringComparison.CurrentCultureIgnoreCase)))
                        {
                            // A device with product ID 770 is left out of the count unless
                            // IsConnectAppAvailable returns true.
                            if (device.Product_ID == 770 && !UtilityFunctions.IsConnectAppAvailable())
                            { continue; }
                            count++;
                        }
                    }
                }
                return count > 1;
            }
        }

        /// <summary>
        /// Builds the per-region control map, reads the saved user values, and subscribes to theme,
        /// language, power switch and quick-effect events. Loaded and Unloaded later detach and
        /// reattach most of these subscriptions.
        /// </summary>
        public LightingEffectsControl()
        {
            InitializeComponent();
            // Must run after InitializeComponent, which creates the named controls, and before
            // PopulatePresets, which looks up each region's preset list through this dictionary.
            LoadControlDictionary();
            // This placeholder exists only for defaults.GetType() below; the deserialized object
            // replaces it.
            defaults = new QuickEffectDefaults();
            Loaded += LightingEffects_Loaded;
            Unloaded += LightingEffectsCtl_Unloaded;
            effectsClient = new LightingEffectsClient();
            deviceInfo = new Device();
            _navigationStore = NavigationStore.GetInstance;
            _lightingStore = LightingStore.GetInstance;
            _profileStore = ProfileStore.GetInstance;
            // Every region gets its own preset collection bound to its own list. The Ambient
            // selection points _presets at the collection of its region before using it.
            PopulatePresets(GlobalRegionIndex);
            // Each call builds a new collection and binds it to that region's list box, so the
            // three regions never share a collection.
            PopulatePresets(PumpRegionIndex);
            PopulatePresets(FanRegionIndex);

            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(defaults.GetType());

            // The file is read with no try block here, so an exception from opening or parsing it
            // propagates out of the constructor.
            using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(UtilityFunctions.GetUISettingsPath() + "\\QuickEffectUserValues.xml"))
            {
                defaults = (QuickEffectDefaults)serializer.Deserialize(reader);
            }
            // Removing before adding keeps a single subscription, because Loaded performs the same
            // remove-then-add pair.
            UtilityFunctions.ThemeChange -= UtilityFunctions_ThemeChange;
            UtilityFunctions.ThemeChange += UtilityFunctions_ThemeChange;
            UtilityFunctions.LanguageChange -= UtilityFunctions_LanguageChange;
            UtilityFunctions.LanguageChange += UtilityFunctions_LanguageChange;
            // DeviceEventsClient is obtained through getInstance, and the remove-then-add below,
            // repeated in Loaded, leaves one handler attached.
            _deviceEventsClient = DeviceEventsClient.getInstance();
            _deviceEventsClient.OnEventPowerSwitchStateChanged -= DeviceEvents_OnEventPowerSwitchStateChanged;
            _deviceEventsClient.OnEventPowerSwitchStateChanged += DeviceEvents_OnEventPowerSwitchStateChanged;

            // Added here without a prior removal; Loaded removes and re-adds it, so after the
            // first load there is still one subscription.
            ApplicationEventsClient.getInstance().OnQuickEffectsChangedChanged += OnQuickEffectsChangedChanged;
        }

        /// <summary>
        /// Applies pushed quick-effect changes only when the device matches the current device by
        /// product ID. AssignEffects then picks the region from the effect's own region ID.
        /// </summary>
        private void OnQuickEffectsChangedChanged(Device device, Contract.LightingEffectsLib.LightingEffects effectChanged)
        {
            if (device.Product_ID == ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Product_ID)
            {
                AssignEffects(effectChanged);
            }
        }

        private void UtilityFunctions_ThemeChange(SynapseUiTheme obj)
        {
            // A theme change reapplies the direction toggle only for regions whose wave controls
            // are currently visible; directionType is cleared before each call, so the style is
            // taken again from the new theme's resources.
            if (WavesStack.Visibility == Visibility.Visible)
            {
                directionType = string.Empty;
                // Called without an argument, SetWaveDirectionToggle works on the global region's
                // controls.
                SetWaveDirectionToggle();
            }
            if (WaveToggleP.Visibility == Visibility.Visible)
            {
                directionType = string.Empty;
                SetWaveDirectionToggle(PumpRegionIndex);
            }
            if (WaveToggleF.Visibility == Visibility.Visible)
            {
                directionType = string.Empty;
                SetWaveDirectionToggle(FanRegionIndex);
            }
        }

        /// <summary>
        /// Event Handler for PowerSwitch 
        /// </summary>     
        private void DeviceEvents_OnEventPowerSwitchStateChanged(Device device, bool state)
        {
            // Dispatcher.Invoke runs the refresh on the control's UI thread and blocks the caller
            // until it has finished.
            Dispatcher.Invoke(new Action(() =>
            {
                // Reuses the plugged-devices handler, which ignores both arguments; passing null
                // event args also means the region refresh it triggers sends nothing to the
                // device.
                PluggedDevices_CollectionChanged(null, null);
            }));
        }

        /// <summary>
        /// Enables the apply-to-all button from IsApplyAllEnabled and chooses its caption, using
        /// the "disabled" caption when exactly one Chroma device is counted.
        /// </summary>
        private void UpdateSyncEffectEnabled()
        {
            btnChroma.IsEnabled = IsApplyAllEnabled;
            // Counts the plugged devices that are Chroma enabled, before the adjustment below.
            int currentPluginCount = ApplicationSetting.GetApplicationSettingInstance().PlugedDevices.Count(x => DeviceHelper.GetDeviceInstance(x).IsChromaEnabled);
            // When the broadcaster module is installed but IsConnectAppAvailable returns false,
            // one device is taken off the count. Example: two Chroma devices, module installed, no
            // connect app gives 2 - 1 = 1, which selects the disabled caption.
            if (ApplicationSetting._instance.OptionalInstalledModules.Any(x => x.Name.Equals(Constants.IXTELIN_CHROMABROADCASTER_MODULE)) && !UtilityFunctions.IsConnectAppAvailable())
            {
                currentPluginCount--;
            }
            // Both parts must hold: with no Chroma device at all the first test fails and the
            // ordinary caption is shown, even though currentPluginCount may be 0 or -1.
            ChromaText.Text = ApplicationSetting.GetApplicationSettingInstance().PlugedDevices.Any(x => DeviceHelper.GetDeviceInstance(x).IsChromaEnabled) && currentPluginCount == 1 ? (string)Application.Current.TryFindResource("ApplyAllQuickEffectsDisbaled") : (string)Application.Current.TryFindResource("ApplyQuickEffects");
        }

        private void LightingEffectsCtl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The handlers detached here are re-attached in Loaded. The client is disposed once
            // the last send is done, and recreated on the next load instead of being reused.
            ApplicationSetting.GetApplicationSettingInstance().PlugedDevices.CollectionChanged -= PluggedDevices_CollectionChanged;
            UtilityFunctions.ThemeChange -= UtilityFunctions_ThemeChange;
            UtilityFunctions.LanguageChange -= UtilityFunctions_LanguageChange;
            ApplicationEventsClient.getInstance().OnQuickEffectsChangedChanged -= OnQuickEffectsChangedChanged;
            // Copied to a local so the continuation disposes this instance even after the field is
            // set to null or a new client is created on the next load.
            var client = effectsClient;
            (_setEffectTask ?? Task.CompletedTask).ContinueWith(t => client?.Dispose());
            // Any send started after this point finds a null client, so Loaded or OnLoad must run
            // first to create a new one.
            effectsClient = null;
            res = null;
            // Null-checked here, although the constructor always assigns it from getInstance.
            if (_deviceEventsClient != null)
            {
                _deviceEventsClient.OnEventPowerSwitchStateChanged -= DeviceEvents_OnEventPowerSwitchStateChanged;
            }
        }

        /// <summary>
        /// Undoes what Unloaded did: creates a client if needed, reloads the direction toggle
        /// styles and reattaches the event handlers. Any exception is logged, and the control stays
        /// loaded.
        /// </summary>
        private void LightingEffects_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (effectsClient == null)
                {
                    effectsClient = new LightingEffectsClient();
                }
                // The direction toggle styles are loaded again on every load because Unloaded
                // clears res; SetWaveDirectionToggle also reloads them before each use.
                res = (ResourceDictionary)Application.LoadComponent(new System.Uri("/Ixtelin.Synapse3.CommonResources;component/Resources/ResourceStyles/Styles/RzSynapseDirectionToggle.xaml", System.UriKind.RelativeOrAbsolute));
                // Added without a prior removal; Unloaded removes it, so the pair keeps a single
                // subscription as long as each Loaded is matched by an Unloaded.
                ApplicationSetting.GetApplicationSettingInstance().PlugedDevices.CollectionChanged += PluggedDevices_CollectionChanged;
                UtilityFunctions.ThemeChange -= UtilityFunctions_ThemeChange;
                UtilityFunctions.ThemeChange += UtilityFunctions_ThemeChange;
                UtilityFunctions.LanguageChange -= UtilityFunctions_LanguageChange;
                UtilityFunctions.LanguageChange += UtilityFunctions_LanguageChange;
                _deviceEventsClient.OnEventPowerSwitchStateChanged -= DeviceEvents_OnEventPowerSwitchStateChanged;
                _deviceEventsClient.OnEventPowerSwitchStateChanged += DeviceEvents_OnEventPowerSwitchStateChanged;
                ApplicationEventsClient.getInstance().OnQuickEffectsChangedChanged -= OnQuickEffectsChangedChanged;
                ApplicationEventsClient.getInstance().OnQuickEffectsChangedChanged += OnQuickEffectsChangedChanged;
            }
            catch (Exception ex)
            {
                // Logs the current device name together with the whole exception.
                RzLogger.WriteLogs(string.Concat("Device Name: ", ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name, Environment.NewLine, "Exception: ", Environment.NewLine, ex));
            }
        }

        /// <summary>
        /// Prepares the control for the current device and fills the panels. It contains no await,
        /// so all of its work runs synchronously on the caller's thread before the returned task
        /// completes.
        /// </summary>
        public async Task OnLoad()
        {
            if (effectsClient == null)
            {
                effectsClient = new LightingEffectsClient();
            }
            Device convertedDevice = UtilityFunctions.ConvertDevice(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice);
            // A device with product ID zero or less ends the load here: no device instance is
            // stored and the view model's PropertyChanged handler is not attached.
            if (convertedDevice.Product_ID <= 0)
                return;
            _deviceInstance = DeviceHelper.GetDeviceInstance(convertedDevice);
            // Runs the button and caption update through the dispatcher, so it executes on the UI
            // thread whichever thread called OnLoad.
            Dispatcher.Invoke(UpdateSyncEffectEnabled);

            // Adding PropertyChanged here cause we need to register first then call the lightingcontrol functions
            ((DeviceLightingViewModel)DataContext).PropertyChanged -= PropertyChanged;
            ((DeviceLightingViewModel)DataContext).PropertyChanged += PropertyChanged;
           
            // Fills the three regions from the view model's current LightingModel.
            SetAndLoadDevice(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice);
        }

        /// <summary>
        /// Only a replaced LightingModel triggers a reload; the reload runs on the UI thread
        /// through Dispatcher.Invoke.
        /// </summary>
        private void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(DeviceLightingViewModel.LightingModel))
            {
                Dispatcher.Invoke(() =>
                {
                    SetAndLoadDevice(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice);
                });
            }
        }

        /// <summary>
        /// Reacts only while the lighting effects tab is selected. LoadEffects runs first so
        /// AssignEffects fills the combo boxes with names in the new language and matches the
        /// selection against them.
        /// </summary>
        private void UtilityFunctions_LanguageChange()
        {
            if (_navigationStore.SelectedTabIndex == ElsaTabs.LightingEffects)
            {
                _lightingStore.LoadEffects();
                SetAndLoadDevice(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice);
            }
        }

        /// <summary>
        /// Records the device, copies its fields into the shared deviceInfo, and then assigns the
        /// fan, pump and global effects from the view model.
        /// </summary>
        public void SetAndLoadDevice(DeviceInfo device)
        {
            objDevice = device;
            deviceInfo.Edition_ID = device.Edition_ID;
            deviceInfo.Firmware_Version = device.Firmware_Version;
            deviceInfo.Handle = device.Handle;
            deviceInfo.Layout = device.Layout;
            deviceInfo.Name = device.Name;
            deviceInfo.Product_ID = device.Product_ID;
            deviceInfo.Serial_Number = device.Serial_Number;
            deviceInfo.SKU_ID = device.SKU_ID;
            deviceInfo.Type = device.Type;
            deviceInfo.Vendor_ID = device.Vendor_ID;
            // Without a LightingModel the device fields are still updated, but no region is
            // filled.
            if (((DeviceLightingViewModel)DataContext).LightingModel == null)
                return;

            // The calling order does not decide the region: each effect finds its region from its
            // own region ID inside AssignEffects.
            AssignEffects(((DeviceLightingViewModel)DataContext).LightingModel.FanQuickEffects);
            AssignEffects(((DeviceLightingViewModel)DataContext).LightingModel.PumpQuickEffects);
            AssignEffects(((DeviceLightingViewModel)DataContext).LightingModel.GlobalQuickEffects);
        }

        /// <summary>
        /// Refreshes the caption and button, then rebuilds each region's panel. Passing null event
        /// args makes the selection handler skip ClientSetEffect, so nothing is resent; errors are
        /// logged with their stack trace.
        /// </summary>
        private void PluggedDevices_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateSyncEffectEnabled();
            try
            {
                ComboBoxEffects_SelectionChanged(ComboBoxEffects, null);
                ComboBoxEffects_SelectionChanged(ComboBoxEffectsP, null);
                ComboBoxEffects_SelectionChanged(ComboBoxEffectsF, null);
            }
            catch (Exception ex)
            {
                RzLogger.WriteLogs($"Device Name: {ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name} {Environment.NewLine} Exception: {Environment.NewLine}{ex.StackTrace}");
            }
        }

        /// <summary>
        /// Sends an effect for one region: ties it to the selected profile only, stores it as the
        /// region's effect, cancels the previous pending send, mirrors it into the view model when
        /// GlobalState is 1, and sends it on a thread-pool task.
        /// </summary>
        private void ClientSetEffect(Contract.LightingEffectsLib.LightingEffects lightingEffect, int regionIndex)
        {
            //Cleanup previous profile and update new profile for current effects
            lightingEffect.Profiles.Clear();
            // After this call the effect belongs to the selected profile alone, whatever profiles
            // it carried before.
            lightingEffect.Profiles.Add(_profileStore.SelectedProfile);

            //Save current effect
            regionEffects[regionIndex] = lightingEffect;

            //Control set effect rates
            if (_setEffectTokenSource != null)
            {
                // Cancelling only prevents a queued task from starting; Task.Run does not stop a
                // delegate that is already running.
                _setEffectTokenSource.Cancel();
            }
            _setEffectTokenSource = new CancellationTokenSource();

            // DataContext must be a DeviceLightingViewModel with a LightingModel here; the cast
            // and member access below rely on it.
            var lightingModel = ((DeviceLightingViewModel)DataContext).LightingModel;

            //To have effect message matches with UI in profiles region
            if (lightingModel.GlobalState == 1)
            {
                lightingModel.GlobalQuickEffects = lightingEffect;
            }

            // Sending runs off the UI thread, with the client of this moment, which Unloaded
            // disposes only after the send. Cancelling the previous token only stops a send that
            // hasn't started yet; a send already running still completes.
            var client = effectsClient;
            // Runs SetMultiRegionEffect with the deviceInfo handle current at the time the task
            // runs, not at the time it was queued.
            _setEffectTask = Task.Run(() => { client.SetMultiRegionEffect(deviceInfo.Handle, lightingEffect); }, _setEffectTokenSource.Token);
        }

        /// <summary>
        /// Shows an effect that came from outside the control: stores it for its region, then on
        /// the UI thread fills the region's combo box, selects the matching effect and rebuilds the
        /// panel without sending it back. A null effect is ignored.
        /// </summary>
        private void AssignEffects(Contract.LightingEffectsLib.LightingEffects lightingEffect)
        {
            if (lightingEffect == null)
                return;
            // The region comes from the effect itself, so one method serves the global, pump and
            // fan effects.
            int regionIndex = lightingEffect.GetRegionIndexByRegionId();
            // Looked up before the null checks inside the dispatcher call, so the region index
            // must be one of the three keys.
            Dictionary<Controls, FrameworkElement> controls = controlDictionary.GetControlDictionary(regionIndex);

            //Save current effect
            regionEffects[regionIndex] = lightingEffect;

            // Dispatcher.Invoke runs the UI work synchronously on the UI thread, which also lets
            // event callbacks from other threads use this method.
            Dispatcher.Invoke(() =>
            {
                try
                {
                    // With no DataContext or no selected profile the effect has still been stored
                    // above, but the controls are left unchanged.
                    if ((DataContext == null) || _profileStore.SelectedProfile == null)
                        return;

                    // A copy of the store's effect names with the "None" entry removed; the
                    // store's own list is not changed.
                    var items = _lightingStore.Effects.ToList();
                    items.Remove(Application.Current.TryFindResource("None").ToString());
                    ((ComboBox)controls[Controls.ComboBoxEffects]).ItemsSource = items;

                    // The effect is bound to the shared deviceInfo, which is added at the front of
                    // Devices unless it is already listed.
                    lightingEffect.Device = deviceInfo;
                    if (!lightingEffect.Devices.Contains(deviceInfo))
                    {
                        lightingEffect.Devices.Insert(0, deviceInfo);
                    }
                    // The name stored here is what the selection handler compares against to
                    // decide whether to reuse this effect. Example: effect "static" looks up the
                    // resource "Static"; "spectrum" goes through GetLocalizedValue.
                    selectedEffects[regionIndex] = lightingEffect.Effect == "spectrum" ? UtilityFunctions.GetLocalizedValue(EffectType.Spectrum) : (string)Application.Current.TryFindResource(Ixtelin.Synapse3.Common.UtilityFunctions.UppercaseFirst(lightingEffect.Effect));
                    ((ComboBox)controls[Controls.ComboBoxEffects]).SelectionChanged -= ComboBoxEffects_SelectionChanged;
                    // Finds the effect's localized name in the combo box. Detaching the handler
                    // first keeps the selection change from running the handler with real event
                    // args, which would send the effect.
                    int effectIndex = lightingEffect.Effect == "spectrum" ? ((ComboBox)controls[Controls.ComboBoxEffects]).Items.IndexOf(UtilityFunctions.GetLocalizedValue(EffectType.Spectrum)) : ((ComboBox)controls[Controls.ComboBoxEffects]).Items.IndexOf(selectedEffects[regionIndex]);
                    // A name not present in the list falls back to selecting Spectrum.
                    if (effectIndex == -1)
                    {
                        ((ComboBox)controls[Controls.ComboBoxEffects]).SelectedItem = UtilityFunctions.GetLocalizedValue(EffectType.Spectrum);
                    }
                    else
                    {
                        ((ComboBox)controls[Controls.ComboBoxEffects]).SelectedIndex = effectIndex;
                    }

                    // Because selectedEffects now equals the selected value, this call reuses the
                    // stored effect to fill the controls, and with null args it sends nothing.
                    ComboBoxEffects_SelectionChanged((ComboBox)controls[Controls.ComboBoxEffects], null);
                    ((ComboBox)controls[Controls.ComboBoxEffects]).SelectionChanged += ComboBoxEffects_SelectionChanged;
                }
                catch (Exception ex)
                {

                    // Three log lines: the exception itself, its stack trace and its inner
                    // exception.
                    RzLogger.WriteLogs(string.Concat("Device Name: ", ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name, Environment.NewLine, "Exception: ", Environment.NewLine, ex));
                    RzLogger.WriteLogs("Device Name: " + ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name + Environment.NewLine + "Exception Stack trace: " + Environment.NewLine + ex.StackTrace);
                    RzLogger.WriteLogs(string.Concat("Device Name: ", ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name, Environment.NewLine, "Exception Inner Exception: ", Environment.NewLine, ex.InnerException));
                }
            });
        }

        /// <summary>
        /// Styles a region's wave toggle for the device's wave direction and shows its stack. It
        /// works only while directionType is empty and sets directionType, so a second call does
        /// nothing until something clears it.
        /// </summary>
        private void SetWaveDirectionToggle(int regionIndex = GlobalRegionIndex)
        {
            var controls = controlDictionary.GetControlDictionary(regionIndex);
            // With no device recorded yet the region is left as it is and directionType stays
            // empty.
            if (objDevice == null)
                return;
            _deviceInstance = DeviceHelper.GetDeviceInstance(UtilityFunctions.ConvertDevice(objDevice));

            res = (ResourceDictionary)Application.LoadComponent(new System.Uri("/Ixtelin.Synapse3.CommonResources;component/Resources/ResourceStyles/Styles/RzSynapseDirectionToggle.xaml", System.UriKind.RelativeOrAbsolute));
            // The toggle is styled only while directionType is empty. The selection handler and a
            // theme change clear it first, so each Wave selection picks the style from the
            // device's WaveDirection.
            if (_deviceInstance != null && String.IsNullOrEmpty(directionType))
            {
                // A WaveDirection value other than the three cases leaves directionType empty, so
                // SetCheckedWaveToggle later sets no Direction on the effect.
                switch (_deviceInstance.WaveDirection)
                {
                    case WaveDirection.LeftRight:
                        ((ToggleButton)controls[Controls.WaveToggle]).Style = res["RzDirectionToggleButton.LeftRight"] as Style;
                        controls[Controls.WavesStack].Visibility = Visibility.Visible;
                        directionType = "leftright";
                        break;
                    case WaveDirection.UpDown:
                        ((ToggleButton)controls[Controls.WaveToggle]).Style = res["RzDirectionToggleButton.UpDown"] as Style;
                        controls[Controls.WavesStack].Visibility = Visibility.Visible;
                        directionType = "updown";
                        break;
                    case WaveDirection.CircularClockAntiClock:
                        ((ToggleButton)controls[Controls.WaveToggle]).Style = res["RzDirectionToggleButton.Circular"] as Style;
                        controls[Controls.WavesStack].Visibility = Visibility.Visible;
                        directionType = "clockanticlock";
                        break;
                }
            }
        }

        /// <summary>
        /// Fills one region's preset list with five screen areas in fractions of the screen from 0
        /// to 1.
        /// </summary>
        private void PopulatePresets(int regionIndex = GlobalRegionIndex)
        {
            var controls = controlDictionary.GetControlDictionary(regionIndex);
            // A new collection each call, bound below to this region's list box only.
            _presets = new ObservableCollection<SelectionPreset>();
            SelectionPreset fullPreset = new SelectionPreset("full") { Area = new RzRect { left = 0.0f, top = 0.0f, right = 1.0f, bottom = 1.0f } };
            // Example: "left" spans left 0.0 to right 0.1 at full height, the leftmost tenth of
            // the screen; "right" is the matching strip from 0.9 to 1.0.
            SelectionPreset leftPreset = new SelectionPreset("left") { Area = new RzRect { left = 0.0f, top = 0.0f, right = 0.1f, bottom = 1.0f } };
            SelectionPreset topPreset = new SelectionPreset("top") { Area = new RzRect { left = 0.0f, top = 0.0f, right = 1.0f, bottom = 0.1f } };
            SelectionPreset rightPreset = new SelectionPreset("right") { Area = new RzRect { left = 0.9f, top = 0.0f, right = 1.0f, bottom = 1.0f } };
            SelectionPreset bottomPreset = new SelectionPreset("bottom") { Area = new RzRect { left = 0.0f, top = 0.9f, right = 1.0f, bottom = 1.0f } };
            // "full" goes first because the Ambient branch falls back to the first preset when no
            // saved type matches.
            _presets.Add(fullPreset);
            _presets.Add(leftPreset);
            _presets.Add(topPreset);
            _presets.Add(rightPreset);
            _presets.Add(bottomPreset);
            ((ListBox)controls[Controls.ListBoxSelectionPreset]).ItemsSource = _presets;
        }

        /// <summary>
        /// Copies red, green and blue from a WPF color and drops alpha; only a color equal to
        /// Colors.Transparent becomes a blank RzColor.
        /// </summary>
        private RzColor ColorToRzColor(System.Windows.Media.Color clr)
        {
            RzColor clrRz = new RzColor();

            // The comparison is against the exact Transparent value, so another color with zero
            // alpha is still sent with its RGB values.
            if (clr != Colors.Transparent)
            {
                clrRz.Red = clr.R;
                clrRz.Blue = clr.B;
                clrRz.Green = clr.G;
            }
            else
            {
                clrRz.IsBlank = true;
            }
            return clrRz;
        }

        /// <summary>
        /// The reverse of ColorToRzColor: a blank RzColor becomes Transparent, any other becomes a
        /// fully opaque color. Example: red 255, green 0, blue 0, not blank, gives opaque red;
        /// Transparent round-trips to blank and back to Transparent.
        /// </summary>
        private System.Windows.Media.Color RzColorToColor(RzColor rzClr)
        {
            Color clr = new Color();
            if (!rzClr.IsBlank)
            {
                clr.R = rzClr.Red;
                clr.B = rzClr.Blue;
                clr.G = rzClr.Green;
                clr.A = 255;
            }
            else
            {
                clr = Colors.Transparent;
            }
            return clr;
        }

        /// <summary>
        /// Collapses every option stack of a region and hides the transparent choice on all three
        /// pickers; each effect branch then shows only the controls it uses.
        /// </summary>
        private void ShowDefaultPanel(int regionIndex = GlobalRegionIndex)
        {

            var controls = controlDictionary.GetControlDictionary(regionIndex);
            controls[Controls.FirstColorStack].Visibility = Visibility.Collapsed;
            controls[Controls.SecondColorStack].Visibility = Visibility.Collapsed;
            controls[Controls.RandomColorCheckBox].Visibility = Visibility.Collapsed;
            controls[Controls.SliderStack].Visibility = Visibility.Collapsed;
            controls[Controls.WavesStack].Visibility = Visibility.Collapsed;
            ((CustomColorPicker)controls[Controls.ColorPicker1]).ShowTransparent = false;
            ((CustomColorPicker)controls[Controls.ColorPicker2]).ShowTransparent = false;
            ((CustomColorPicker)controls[Controls.AudioMeterColorPicker]).ShowTransparent = false;
            controls[Controls.ScreenRegionStack].Visibility = Visibility.Collapsed;
            controls[Controls.ColorBoostStack].Visibility = Visibility.Collapsed;
            controls[Controls.RainbowColorStack].Visibility = Visibility.Collapsed;
            controls[Controls.WheelStack].Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Turns a slider value in text form into a duration word: "1" short, "2" medium, "3" long.
        /// Any other text, such as "1.5", leaves Duration unchanged.
        /// </summary>
        private void AssignDuration(Contract.LightingEffectsLib.LightingEffects effect, string value)
        {
            switch (value)
            {
                case "1":
                    effect.Duration = "short";
                    break;
                case "2":
                    effect.Duration = "medium";
                    break;
                case "3":
                    effect.Duration = "long";
                    break;
            }
        }

        /// <summary>
        /// The reverse of AssignDuration; an unknown or null duration leaves the slider where it
        /// is.
        /// </summary>
        private static void AssignValueDuration(string value, Slider slider)
        {
            switch (value)
            {
                case "short":
                    slider.Value = 1d;
                    break;
                case "medium":
                    slider.Value = 2d;
                    break;
                case "long":
                    slider.Value = 3d;
                    break;
            }
        }

        /// <summary>
        /// Handles an effect pick in any region's combo box, and also serves as the refresh routine
        /// when called with null args. The stored effect is reused only when selectedEffects
        /// already holds the same name; otherwise a new effect is built from the saved defaults. If
        /// the name changed, the effect is bound to this device and region, sent only when e is not
        /// null, and its name recorded.
        /// </summary>
        private void ComboBoxEffects_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int regionIndex = GetRegionIndex((ComboBox)sender);
            var controls = controlDictionary.GetControlDictionary(regionIndex);
            // Read before the null check below; the branches may replace this local with a new
            // effect, which ClientSetEffect then stores.
            Contract.LightingEffectsLib.LightingEffects effect = regionEffects[regionIndex];

            // An empty selection, as happens while ItemsSource is being replaced, changes nothing.
            if (((ComboBox)sender).SelectedValue == null)
                return;
            try
            {
                ShowDefaultPanel(regionIndex);

                if (DataContext == null)
                    return;

                ((DeviceLightingViewModel)DataContext).LightingModel.IsSwitchOffLightingWhenDisplayOffEnabled = true;

                // All branch tests compare this display text with localized effect names, so the
                // combo box must hold names in the current language.
                var value = ((ComboBox)sender).SelectedValue.ToString();
                // Cleared on every pick so the Wave branch, and a later theme change, read the
                // direction style from the device again.
                directionType = string.Empty;
                _deviceInstance = DeviceHelper.GetDeviceInstance(UtilityFunctions.ConvertDevice(objDevice));
                // A device that is not Chroma enabled hides the apply-to-all button and caption;
                // only the Ripple branch below hides them in the enabled case.
                if (!_deviceInstance.IsChromaEnabled)
                {
                    btnChroma.Visibility = Visibility.Collapsed;
                    ChromaText.Visibility = Visibility.Collapsed;
                }
                if (value == UtilityFunctions.GetLocalizedValue(EffectType.Breathing))
                {
                    if (_deviceInstance.IsChromaEnabled)
                    {
                        controls[Controls.FirstColorStack].Visibility = Visibility.Visible;
                        controls[Controls.SecondColorStack].Visibility = Visibility.Visible;
                        controls[Controls.RandomColorCheckBox].Visibility = Visibility.Visible;
                        SetShowTransparentColorPickers(true, regionIndex);
                    }

                    // Reuse test used by most branches: a stored effect exists and the name
                    // recorded for the region equals the one now selected.
                    if ((effect != null) && (selectedEffects[regionIndex] == ((ComboBox)sender).SelectedValue.ToString()))
                    {
                        UpdateColorPickerList(effect, regionIndex);
                        SetCheckedRandomColorCheckBox(effect, effect.RandomColor, regionIndex);
                    }
                    else
                    {
                        // A new Breathing effect takes both colors and the random flag from the
                        // saved defaults.
                        effect = new Contract.LightingEffectsLib.LightingEffects
                        {
                            Effect = EffectType.Breathing.ToString().ToLower(CultureInfo.InvariantCulture)
                        };
                        effect.Colors.Clear();
                        effect.Colors.Add(ColorToRzColor(defaults.Breathing_Color1));
                        effect.Colors.Add(ColorToRzColor(defaults.Breathing_Color2));
                        UpdateColorPickerList(effect, regionIndex);
                        SetCheckedRandomColorCheckBox(effect, defaults.Breathing_IsRandom, regionIndex);
                        // The effect's flag follows the checkbox as it stands after
                        // SetCheckedRandomColorCheckBox.
                        var getIsChecked = ((CheckBox)controls[Controls.RandomColorCheckBox]).IsChecked;
                        if (getIsChecked != null)
                            effect.RandomColor = getIsChecked.Value;
                    }
                    // Convert.ToBoolean returns false for a null IsChecked, so an indeterminate
                    // checkbox leaves the pickers enabled.
                    SetEnabledColorPickers(!Convert.ToBoolean(((CheckBox)controls[Controls.RandomColorCheckBox]).IsChecked), regionIndex);
                }
                else if (value == UtilityFunctions.GetLocalizedValue(EffectType.Static))
                {
                    SetEnabledColorPickers(true, regionIndex);
                    if (_deviceInstance.IsChromaEnabled)
                    {
                        controls[Controls.FirstColorStack].Visibility = Visibility.Visible;
                    }
                    // The reused Static effect must have at least one color, since Colors[0] is
                    // read.
                    if ((effect != null) && (selectedEffects[regionIndex] == ((ComboBox)sender).SelectedValue.ToString()))
                    {
                        UpdateColorPicker(effect, effect.Colors[0], regionIndex, 1);
                    }
                    else
                    {
                        effect = new Contract.LightingEffectsLib.LightingEffects
                        {
                            Effect = EffectType.Static.ToString().ToLower(CultureInfo.InvariantCulture)
                        };
                        effect.Colors.Clear();
                        // A placeholder entry that UpdateColorPicker overwrites at index 0 with
                        // the saved Static color.
                        effect.Colors.Add(new RzColor());
                        UpdateColorPicker(effect, defaults.Static_Color, regionIndex, 1);
                    }
                }
                else if (value == UtilityFunctions.GetLocalizedValue(EffectType.Ripple))
                {
                    SetEnabledColorPickers(true, regionIndex);
                    controls[Controls.FirstColorStack].Visibility = Visibility.Visible;
                    // Ripple hides the apply-to-all button and caption even on a Chroma-enabled
                    // device.
                    btnChroma.Visibility = Visibility.Collapsed;
                    ChromaText.Visibility = Visibility.Collapsed;
                    if ((effect != null) && (selectedEffects[regionIndex] == ((ComboBox)sender).SelectedValue.ToString()))
                    {
                        UpdateColorPicker(effect, effect.Colors[0], regionIndex, 1);
                    }
                    else
                    {
                        effect = new Contract.LightingEffectsLib.LightingEffects
                        {
                            Effect = EffectType.Ripple.ToString().ToLower(CultureInfo.InvariantCulture)
                        };
                        effect.Colors.Clear();
                        effect.Colors.Add(new RzColor());
                        UpdateColorPicker(effect, defaults.Ripple_Color, regionIndex, 1);
                    }
                }
                else if (value == UtilityFunctions.GetLocalizedValue(EffectType.WhiteLight))
                {
                    //tell the handler not to switch off the lights
                    if (!_lightingStore.IsChromaEnabled)
                    {
                        ((DeviceLightingViewModel)DataContext).LightingModel.IsSwitchOffLightingWhenDisplayOffEnabled = false;
                    }

                    // White Light is always built fresh, with no colors, so the reuse test does
                    // not apply here.
                    effect = new Contract.LightingEffectsLib.LightingEffects
                    {
                        Effect = EffectType.WhiteLight.ToString().ToLower(CultureInfo.InvariantCulture)
                    };
                }
                else if (value == UtilityFunctions.GetLocalizedValue(EffectType.Fire))
                {
                    SetEnabledColorPickers(true, regionIndex);
                    // The Fire branch starts from a new effect in both cases below.
                    effect = new Contract.LightingEffectsLib.LightingEffects
                    {
                        Effect = EffectType.Fire.ToString().ToLower(CultureInfo.InvariantCulture)
                    };
                    if (selectedEffects[regionIndex] == ((ComboBox)sender).SelectedValue.ToString())
                    {
                        if (effect.Colors.Count > 1)
                            UpdateColorPickerList(effect, regionIndex);
                    }
                    else
                    {
                        effect = new Contract.LightingEffectsLib.LightingEffects
                        {
                            Effect = EffectType.Fire.ToString().ToLower(CultureInfo.InvariantCulture)
                        };
                        effect.Colors.Clear();
                        effect.Colors.Add(new RzColor());
                        effect.Colors.Add(new RzColor());
                        // A new Fire effect takes both colors from the region's pickers as they
                        // are now, not from the saved defaults.
                        effect.Colors[0] = ColorToRzColor(((CustomColorPicker)controls[Controls.ColorPicker1]).Color);
                        effect.Colors[1] = ColorToRzColor(((CustomColorPicker)controls[Controls.ColorPicker2]).Color);
                    }
                }
                else if (value == UtilityFunctions.GetLocalizedValue(EffectType.Spectrum))
                {
                    SetEnabledColorPickers(true, regionIndex);
                    // Spectrum is always built fresh and uses the fixed name "spectrum", which
                    // AssignEffects and the name recording at the end handle separately.
                    effect = new Contract.LightingEffectsLib.LightingEffects
                    {
                        Effect = "spectrum"
                    };
                }
                else if (value == UtilityFunctions.GetLocalizedValue(EffectType.Reactive))
                {
                    SetEnabledColorPickers(true, regionIndex);
                    controls[Controls.FirstColorStack].Visibility = Visibility.Visible;
                    controls[Controls.SliderStack].Visibility = Visibility.Visible;
                    if ((effect != null) && (selectedEffects[regionIndex] == ((ComboBox)sender).SelectedValue.ToString()))
                    {
                        UpdateColorPicker(effect, effect.Colors[0], regionIndex, 1);
                        ((Slider)controls[Controls.DurationSlider]).ValueChanged -= DurationSlider_ValueChanged;
                        // The handler is detached around this so moving the slider to the stored
                        // duration does not send the effect again.
                        AssignValueDuration(effect.Duration, (Slider)controls[Controls.DurationSlider]);
                        ((Slider)controls[Controls.DurationSlider]).ValueChanged += DurationSlider_ValueChanged;
                    }
                    else
                    {
                        effect = new Contract.LightingEffectsLib.LightingEffects
                        {
                            Effect = EffectType.Reactive.ToString().ToLower(CultureInfo.InvariantCulture)
                        };
                        effect.Colors.Clear();
                        effect.Colors.Add(new RzColor());
                        UpdateColorPicker(effect, defaults.Reactive_Color, regionIndex, 1);
                        ((Slider)controls[Controls.DurationSlider]).ValueChanged -= DurationSlider_ValueChanged;
                        ((Slider)controls[Controls.DurationSlider]).Value = defaults.Reactive_Duration;
                        ((Slider)controls[Controls.DurationSlider]).ValueChanged += DurationSlider_ValueChanged;
                        // The duration comes from the slider after it moved to the saved value.
                        // Example: a saved value of 2 gives "2" and so "medium".
                        AssignDuration(effect, ((Slider)controls[Controls.DurationSlider]).Value.ToString(CultureInfo.InvariantCulture));
                    }
                }
                else if (value == UtilityFunctions.GetLocalizedValue(EffectType.Starlight))
                {
                    // Starlight shows both pickers with the transparent choice, the random
                    // checkbox and the duration slider.
                    SetShowTransparentColorPickers(true, regionIndex);
                    controls[Controls.FirstColorStack].Visibility = Visibility.Visible;
                    controls[Controls.SecondColorStack].Visibility = Visibility.Visible;
                    controls[Controls.RandomColorCheckBox].Visibility = Visibility.Visible;
                    controls[Controls.SliderStack].Visibility = Visibility.Visible;
                    if ((effect != null) && (selectedEffects[regionIndex] == ((ComboBox)sender).SelectedValue.ToString()))
                    {
                        UpdateColorPickerList(effect, regionIndex);
                        SetCheckedRandomColorCheckBox(effect, effect.RandomColor, regionIndex);
                        // With random colors on, the pickers are disabled so they cannot change
                        // the stored colors.
                        if (effect.RandomColor)
                            SetEnabledColorPickers(false, regionIndex);
                        ((Slider)controls[Controls.DurationSlider]).ValueChanged -= DurationSlider_ValueChanged;
                        AssignValueDuration(effect.Duration, (Slider)controls[Controls.DurationSlider]);
                        ((Slider)controls[Controls.DurationSlider]).ValueChanged += DurationSlider_ValueChanged;
                    }
                    else
                    {
                        effect = new Contract.LightingEffectsLib.LightingEffects
                        {
                            Effect = EffectType.Starlight.ToString().ToLower(CultureInfo.InvariantCulture)
                        };
                        effect.Colors.Clear();
                        effect.Colors.Add(ColorToRzColor(defaults.Starlight_Color1));
                        effect.Colors.Add(ColorToRzColor(defaults.Starlight_Color2));
                        UpdateColorPickerList(effect, regionIndex);
                        ((Slider)controls[Controls.DurationSlider]).ValueChanged -= DurationSlider_ValueChanged;
                        ((Slider)controls[Controls.DurationSlider]).Value = defaults.Starlight_Duration;
                        ((Slider)controls[Controls.DurationSlider]).ValueChanged += DurationSlider_ValueChanged;
                        AssignDuration(effect, ((Slider)controls[Controls.DurationSlider]).Value.ToString(CultureInfo.InvariantCulture));
                        SetCheckedRandomColorCheckBox(effect, defaults.Starlight_IsRandom, regionIndex);
                        var getIsChecked = ((CheckBox)controls[Controls.RandomColorCheckBox]).IsChecked;
                        if (getIsChecked != null)
                            effect.RandomColor = getIsChecked.Value;
                    }
                    // Runs for both the reused and the new effect, so the pickers follow the
                    // checkbox in either case.
                    SetEnabledColorPickers(!Convert.ToBoolean(((CheckBox)controls[Controls.RandomColorCheckBox]).IsChecked), regionIndex);
                }
                else if (value == UtilityFunctions.GetLocalizedValue(EffectType.Wave))
                {
                    SetEnabledColorPickers(true, regionIndex);
                    // directionType was cleared above, so this styles the toggle from the device
                    // and sets directionType before the direction strings are chosen.
                    SetWaveDirectionToggle(regionIndex);
                    if ((effect != null) && (selectedEffects[regionIndex] == ((ComboBox)sender).SelectedValue.ToString()))
                    {
                        // A missing direction or "right", "down" or "clock" shows the toggle
                        // checked; any other direction shows it unchecked.
                        if (effect.Direction == null || effect.Direction.ToLower(CultureInfo.InvariantCulture) == "right" ||
                            effect.Direction.ToLower(CultureInfo.InvariantCulture) == "down" ||
                            effect.Direction.ToLower(CultureInfo.InvariantCulture) == "clock")
                        {
                            SetCheckedWaveToggle(effect, true, regionIndex);
                        }
                        else
                        {
                            SetCheckedWaveToggle(effect, false, regionIndex);
                        }
                    }
                    else
                    {
                        effect = new Contract.LightingEffectsLib.LightingEffects
                        {
                            Effect = EffectType.Wave.ToString().ToLower(CultureInfo.InvariantCulture)
                        };
                        // A null saved Wave_check counts as unchecked.
                        SetCheckedWaveToggle(effect,defaults.Wave_check ?? false,regionIndex);
                        var toggleIsChecked = ((ToggleButton)controls[Controls.WaveToggle]).IsChecked;
                        switch (directionType)
                        {
                            case "leftright":
                                // Example: with a left-right device and the toggle checked the
                                // direction is "right", unchecked gives "left".
                                effect.Direction = (toggleIsChecked != null && toggleIsChecked == true) ? "right" : "left";

                                break;

                            case "updown":
                                effect.Direction = (toggleIsChecked != null && toggleIsChecked == true) ? "down" : "up";

                                break;

                            case "clockanticlock":
                                ((ToggleButton)controls[Controls.WaveToggle]).Style = res["RzDirectionToggleButton.Circular"] as Style;
                                controls[Controls.WavesStack].Visibility = Visibility.Visible;
                                directionType = "clockanticlock";
                                effect.Direction = (toggleIsChecked != null && toggleIsChecked == true) ? "clock" : "anticlock";

                                break;
                        }
                    }
                }
                else if (value == UtilityFunctions.GetLocalizedValue(EffectType.Ambient))
                {
                    controls[Controls.ScreenRegionStack].Visibility = Visibility.Visible;
                    // Points _presets at this region's own collection before searching it, because
                    // the field holds whichever collection was built last.
                    _presets = (ObservableCollection<SelectionPreset>)((ListBox)controls[Controls.ListBoxSelectionPreset]).ItemsSource;
                    // The preset list handler is detached around the SelectedItem changes below so
                    // restoring a selection does not save defaults or send.
                    if ((effect != null) && (selectedEffects[regionIndex] == ((ComboBox)sender).SelectedValue.ToString()))
                    {
                        ((ListBox)controls[Controls.ListBoxSelectionPreset]).SelectionChanged -= ListBoxSelectionPreset_SelectionChanged;
                        ((ListBox)controls[Controls.ListBoxSelectionPreset]).SelectedItem = _presets.FirstOrDefault(x => x.Area.Equals(effect.ScreenRect));
                        ((ListBox)controls[Controls.ListBoxSelectionPreset]).SelectionChanged += ListBoxSelectionPreset_SelectionChanged;
                    }
                    else
                    {
                        // A new Ambient effect starts from the saved preset type, if the list
                        // contains it.
                        effect = new Contract.LightingEffectsLib.LightingEffects
                        {
                            Effect = EffectType.Ambient.ToString().ToLower()
                        };
                        ((ListBox)controls[Controls.ListBoxSelectionPreset]).SelectionChanged -= ListBoxSelectionPreset_SelectionChanged;
                        ((ListBox)controls[Controls.ListBoxSelectionPreset]).SelectedItem = _presets.FirstOrDefault(x => x.Type.Equals(defaults.Ambient_Type));

                        if (((ListBox)controls[Controls.ListBoxSelectionPreset]).SelectedItem != null)
                        {
                            if (((ListBox)controls[Controls.ListBoxSelectionPreset]).SelectedItem is SelectionPreset selectedItem)
                                effect.ScreenRect = selectedItem.Area;
                        }
                        else
                        {
                            ((ListBox)controls[Controls.ListBoxSelectionPreset]).SelectedItem = _presets.FirstOrDefault();
                            // When no preset has the saved type, the first preset, "full", is
                            // selected and its area used.
                            effect.ScreenRect = _presets.FirstOrDefault()?.Area;
                        }
                        ((ListBox)controls[Controls.ListBoxSelectionPreset]).SelectionChanged += ListBoxSelectionPreset_SelectionChanged;
                    }
                }
                else if (value == UtilityFunctions.GetLocalizedValue(EffectType.AudioMeter))
                {
                    // Devices with ShowRainbowColor get the audio meter color picker; the others
                    // get the color boost spinner instead.
                    if (_deviceInstance.ShowRainbowColor)
                    {
                        controls[Controls.RainbowColorStack].Visibility = Visibility.Visible;
                        ((CustomColorPicker)controls[Controls.AudioMeterColorPicker]).ShowTransparent = true;
                        if ((effect != null) && (selectedEffects[regionIndex] == ((ComboBox)sender).SelectedValue.ToString()))
                        {
                            // An effect holding seven colors is the rainbow set written by
                            // UpdateAudioMeterColorPicker, so the picker shows Transparent;
                            // otherwise it shows the first color.
                            UpdateAudioMeterColorPicker(effect, effect.Colors.Count == 7 ? Colors.Transparent : RzColorToColor(effect.Colors[0]), regionIndex);
                        }
                        else
                        {
                            effect = new Contract.LightingEffectsLib.LightingEffects
                            {
                                Effect = EffectType.AudioMeter.ToString().ToLower(CultureInfo.InvariantCulture)
                            };
                            // A new Audio Meter effect takes the saved color; a saved Transparent
                            // produces the seven-color rainbow.
                            UpdateAudioMeterColorPicker(effect, defaults.AudioMeter_Color, regionIndex);
                        }
                    }
                    else
                    {
                        controls[Controls.ColorBoostStack].Visibility = Visibility.Visible;
                        if ((effect != null) && (selectedEffects[regionIndex] == ((ComboBox)sender).SelectedValue.ToString()))
                        {
                            ((QuickSpinnerControl)controls[Controls.ColorBoostSpinner]).OnValueChanged -= ColorBoostSpinner_OnValueChanged;
                            ((QuickSpinnerControl)controls[Controls.ColorBoostSpinner]).Value = effect.BoostLevel;
                            ((QuickSpinnerControl)controls[Controls.ColorBoostSpinner]).OnValueChanged += ColorBoostSpinner_OnValueChanged;
                            // Sets the spinner again, writes BoostLevel back and saves it as the
                            // default.
                            UpdateColorBoostSpinner(effect, effect.BoostLevel, regionIndex);
                        }
                        else
                        {
                            effect = new Contract.LightingEffectsLib.LightingEffects
                            {
                                Effect = EffectType.AudioMeter.ToString().ToLower()
                            };
                            // A new Audio Meter effect on a device without the rainbow option
                            // starts from the saved boost value.
                            UpdateColorBoostSpinner(effect, defaults.Audio_ColorBoost, regionIndex);
                        }
                    }
                }
                else if (value == UtilityFunctions.GetLocalizedValue(EffectType.Wheel))
                {
                    controls[Controls.WheelStack].Visibility = Visibility.Visible;
                    if ((effect != null) && (selectedEffects[regionIndex] == ((ComboBox)sender).SelectedValue.ToString()))
                    {
                        // A missing direction or "anticlock" shows the wheel toggle checked,
                        // "clock" unchecked; any other direction leaves the toggle unchanged.
                        if (effect.Direction == null || effect.Direction.ToLower(CultureInfo.InvariantCulture) == "anticlock")
                        {
                            ((ToggleButton)controls[Controls.WheelToggle]).IsChecked = true;
                        }
                        else if (effect.Direction == null || effect.Direction.ToLower(CultureInfo.InvariantCulture) == "clock")
                        {
                            ((ToggleButton)controls[Controls.WheelToggle]).IsChecked = false;
                        }
                    }
                    else
                    {
                        effect = new Contract.LightingEffectsLib.LightingEffects
                        {
                            Effect = EffectType.Wheel.ToString().ToLower()
                        };
                        ((ToggleButton)controls[Controls.WheelToggle]).Checked -= WheelToggle_Checked;
                        ((ToggleButton)controls[Controls.WheelToggle]).IsChecked = defaults.Wheel_Check;
                        ((ToggleButton)controls[Controls.WheelToggle]).Checked += WheelToggle_Checked;
                        // Sets the direction from the saved choice: checked gives "anticlock",
                        // unchecked "clock".
                        SetCheckedWheelToggle(effect, defaults.Wheel_Check, regionIndex);
                        var toggleIsChecked = ((ToggleButton)controls[Controls.WheelToggle]).IsChecked;
                        effect.Direction = (toggleIsChecked != null && toggleIsChecked == true) ? "anticlock" : "clock";
                    }
                }
                else if (value == UtilityFunctions.GetLocalizedValue(EffectType.Custom))
                {
                    // Custom keeps the stored effect only when it is already the selected one;
                    // otherwise a bare Custom effect is built, with no other settings.
                    if ((effect == null) || (selectedEffects[regionIndex] != ((ComboBox)sender).SelectedValue.ToString()))
                    {
                        effect = new Contract.LightingEffectsLib.LightingEffects
                        {
                            Effect = EffectType.Custom.ToString().ToLower()
                        };
                    }
                }

                // Runs only when the pick differs from the recorded name, so a refresh with an
                // unchanged selection neither resets devices nor sends.
                if ((selectedEffects[regionIndex] != null) && (selectedEffects[regionIndex] != ((ComboBox)sender).SelectedValue.ToString()))
                {
                    // The effect is bound to this device alone and to this control's region before
                    // it is sent.
                    effect.Devices.Clear();
                    effect.Devices.Add(deviceInfo);
                    effect.SetRegionIdByRegionIndex(regionIndex);

                    // Null args come from refreshes and AssignEffects, which fill the controls
                    // without sending to the device.
                    if (e != null)
                    {
                        ClientSetEffect(effect, regionIndex);
                    }
                    // Recorded after sending so the next call with this selection takes the reuse
                    // path. Example: effect "wave" is recorded as the localized "Wave" resource.
                    selectedEffects[regionIndex] = effect.Effect == "spectrum" ? UtilityFunctions.GetLocalizedValue(EffectType.Spectrum) : (string)Application.Current.TryFindResource(Ixtelin.Synapse3.Common.UtilityFunctions.UppercaseFirst(effect.Effect));
                }
            }
            catch (Exception ex)
            {
                RzLogger.WriteLogs(string.Concat("Device Name: ", ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name, Environment.NewLine, "Exception: ", Environment.NewLine, ex));

            }
            // Runs even after a logged exception, because the chosen effect changes the
            // apply-to-all count.
            UpdateSyncEffectEnabled();
            if (e != null)
                e.Handled = true;
        }

        /// <summary>
        /// Applies a first-color change to the region's stored effect and sends it; before an
        /// effect is stored the change is ignored.
        /// </summary>
        private void ColorPicker1_ColorChanged(object sender, CustomColorPicker.ColorSelectedEventArgs e)
        {
            int regionIndex = GetRegionIndex((CustomColorPicker)sender);
            Contract.LightingEffectsLib.LightingEffects effect = regionEffects[regionIndex];

            if (effect != null)
            {
                UpdateColorPicker(effect, e.Color, regionIndex, 1);
                effect.SetRegionIdByRegionIndex(regionIndex);
                ClientSetEffect(effect, regionIndex);
            }
        }

        /// <summary>
        /// The second-color counterpart of ColorPicker1_ColorChanged; the stored effect must
        /// already have two colors.
        /// </summary>
        private void ColorPicker2_ColorChanged(object sender, CustomColorPicker.ColorSelectedEventArgs e)
        {
            int regionIndex = GetRegionIndex((CustomColorPicker)sender);
            Contract.LightingEffectsLib.LightingEffects effect = regionEffects[regionIndex];

            if (effect != null)
            {
                UpdateColorPicker(effect, e.Color, regionIndex, 2);
                effect.SetRegionIdByRegionIndex(regionIndex);
                ClientSetEffect(effect, regionIndex);
            }
        }

        /// <summary>
        /// Allows or hides the transparent choice on a region's two color pickers.
        /// </summary>
        private void SetShowTransparentColorPickers(bool show, int regionIndex)
        {
            var controls = controlDictionary.GetControlDictionary(regionIndex);
            ((CustomColorPicker)controls[Controls.ColorPicker1]).ShowTransparent = show;
            ((CustomColorPicker)controls[Controls.ColorPicker2]).ShowTransparent = show;
        }

        /// <summary>
        /// Enables or disables a region's two color pickers together, as the random color checkbox
        /// requires.
        /// </summary>
        private void SetEnabledColorPickers(bool enabled, int regionIndex)
        {
            var controls = controlDictionary.GetControlDictionary(regionIndex);
            controls[Controls.ColorPicker1].IsEnabled = enabled;
            controls[Controls.ColorPicker2].IsEnabled = enabled;
        }

        /// <summary>
        /// Reads Colors[0] and Colors[1], so the effect must hold at least two colors.
        /// </summary>
        private void UpdateColorPickerList(Contract.LightingEffectsLib.LightingEffects effect, int regionIndex)
        {
            UpdateColorPicker(effect, effect.Colors[0], regionIndex, 1);
            UpdateColorPicker(effect, effect.Colors[1], regionIndex, 2);
        }

        /// <summary>
        /// Converts the RzColor first, so a blank color reaches the picker as Transparent.
        /// </summary>
        private void UpdateColorPicker(Contract.LightingEffectsLib.LightingEffects effect, RzColor color, int regionIndex, int pickerNumber)
        {
            UpdateColorPicker(effect, RzColorToColor(color), regionIndex, pickerNumber);
        }

        /// <summary>
        /// Sets one picker with its handler detached, remembers the color as the default for the
        /// effect type, saves the defaults and writes the color into the effect at index 0 or 1.
        /// Picker numbers other than 1 and 2 do nothing.
        /// </summary>
        private void UpdateColorPicker(Contract.LightingEffectsLib.LightingEffects effect, System.Windows.Media.Color color, int regionIndex, int pickerNumber)
        {
            var controls = controlDictionary.GetControlDictionary(regionIndex);
            switch (pickerNumber)
            {
                case 1:
                    ((CustomColorPicker)controls[Controls.ColorPicker1]).ColorChanged -= ColorPicker1_ColorChanged;
                    ((CustomColorPicker)controls[Controls.ColorPicker1]).Color = color;
                    ((CustomColorPicker)controls[Controls.ColorPicker1]).ColorChanged += ColorPicker1_ColorChanged;
                    // Fire and other effects still update the picker and the effect's color, but
                    // store no default.
                    if (effect.Effect == "static")
                    {
                        defaults.Static_Color = color;
                    }
                    else if (effect.Effect == "breathing")
                    {
                        defaults.Breathing_Color1 = color;
                    }
                    else if (effect.Effect == "ripple")
                    {
                        defaults.Ripple_Color = color;
                    }
                    else if (effect.Effect == "reactive")
                    {
                        defaults.Reactive_Color = color;
                    }
                    else if (effect.Effect == "starlight")
                    {
                        defaults.Starlight_Color1 = color;
                    }
                    // The defaults file is rewritten on every color change, including the calls
                    // made while filling a panel.
                    SaveUserDefaults();
                    // The effect must already have an entry at index 0; this replaces it and does
                    // not add one.
                    effect.Colors[0] = ColorToRzColor(color);
                    if (color == Colors.Transparent)
                        effect.Colors[0].IsBlank = true;
                    break;
                case 2:
                    ((CustomColorPicker)controls[Controls.ColorPicker2]).ColorChanged -= ColorPicker2_ColorChanged;
                    ((CustomColorPicker)controls[Controls.ColorPicker2]).Color = color;
                    ((CustomColorPicker)controls[Controls.ColorPicker2]).ColorChanged += ColorPicker2_ColorChanged;
                    if (effect.Effect == "breathing")
                    {
                        defaults.Breathing_Color2 = color;
                    }
                    else if (effect.Effect == "starlight")
                    {
                        defaults.Starlight_Color2 = color;
                    }
                    SaveUserDefaults();
                    // As above, index 1 must already exist in Colors.
                    effect.Colors[1] = ColorToRzColor(color);
                    if (color == Colors.Transparent)
                        effect.Colors[1].IsBlank = true;
                    break;
            }
        }

        /// <summary>
        /// Applies an audio meter color change to the region's stored effect and sends it; ignored
        /// while no effect is stored.
        /// </summary>
        private void AudioMeterColorPicker_ColorChanged(object sender, CustomColorPicker.ColorSelectedEventArgs e)
        {
            int regionIndex = GetRegionIndex((CustomColorPicker)sender);
            Contract.LightingEffectsLib.LightingEffects effect = regionEffects[regionIndex];

            if (effect != null)
            {
                UpdateAudioMeterColorPicker(effect, e.Color, regionIndex);
                effect.SetRegionIdByRegionIndex(regionIndex);
                ClientSetEffect(effect, regionIndex);
            }
        }

        private void UpdateAudioMeterColorPicker(Contract.LightingEffectsLib.LightingEffects effect, RzColor color, int regionIndex)
        {
            UpdateAudioMeterColorPicker(effect, RzColorToColor(color), regionIndex);
        }

        /// <summary>
        /// Sets the audio meter picker with its handler detached, saves the color as the default
        /// and rebuilds the effect's colors from it.
        /// </summary>
        private void UpdateAudioMeterColorPicker(Contract.LightingEffectsLib.LightingEffects effect, Color color, int regionIndex)
        {
            var controls = controlDictionary.GetControlDictionary(regionIndex);
            ((CustomColorPicker)controls[Controls.AudioMeterColorPicker]).ColorChanged -= AudioMeterColorPicker_ColorChanged;
            ((CustomColorPicker)controls[Controls.AudioMeterColorPicker]).Color = color;
            ((CustomColorPicker)controls[Controls.AudioMeterColorPicker]).ColorChanged += AudioMeterColorPicker_ColorChanged;

            defaults.AudioMeter_Color = color;
            SaveUserDefaults();

            effect.Colors.Clear();

            // Transparent stands for the rainbow option: seven fixed colors from red to violet
            // replace the single color. The Audio Meter branch reads a count of seven as this
            // case.
            if (color == Colors.Transparent)
            {
                effect.Colors.Add(new RzColor(ColorToRzColor(Colors.Red)));
                effect.Colors.Add(new RzColor(ColorToRzColor(Colors.Orange)));
                effect.Colors.Add(new RzColor(ColorToRzColor(Colors.Yellow)));
                effect.Colors.Add(new RzColor(ColorToRzColor(Colors.Green)));
                effect.Colors.Add(new RzColor(ColorToRzColor(Colors.Blue)));
                effect.Colors.Add(new RzColor(ColorToRzColor(Colors.Indigo)));
                effect.Colors.Add(new RzColor(ColorToRzColor(Colors.Violet)));
            }
            else
            {
                effect.Colors.Add(new RzColor(ColorToRzColor(color)));
            }
        }

        /// <summary>
        /// Saves the slider value as the default for Reactive or Starlight, turns it into a
        /// duration word and sends the effect.
        /// </summary>
        private void DurationSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            int regionIndex = GetRegionIndex((Slider)sender);
            Contract.LightingEffectsLib.LightingEffects effect = regionEffects[regionIndex];

            if (effect != null)
            {
                if (effect.Effect == "reactive")
                {
                    // The cast drops any fraction, for example 2.0 becomes 2.
                    defaults.Reactive_Duration = (uint)e.NewValue;
                }
                else if (effect.Effect == "starlight")
                {
                    defaults.Starlight_Duration = (uint)e.NewValue;
                }
                SaveUserDefaults();
                // Only values that print as "1", "2" or "3" change the duration; others leave it
                // as it was.
                AssignDuration(effect, e.NewValue.ToString(CultureInfo.InvariantCulture));
                effect.SetRegionIdByRegionIndex(regionIndex);
                ClientSetEffect(effect, regionIndex);
            }
        }

        /// <summary>
        /// Applies the wave toggle to the region's stored effect and sends it. If IsChecked is
        /// null, .Value throws, and the catch re-enables the toggle and logs the message.
        /// </summary>
        private void WaveToggle_Checked(object sender, RoutedEventArgs e)
        {
            int regionIndex = GetRegionIndex((ToggleButton)sender);
            // A pick in any region clears directionType, so it is worked out again from the device.
            if (String.IsNullOrEmpty(directionType))
                SetWaveDirectionToggle(regionIndex);
            var controls = controlDictionary.GetControlDictionary(regionIndex);
            Contract.LightingEffectsLib.LightingEffects effect = regionEffects[regionIndex];
            try
            {
                if (effect != null)
                {
                    bool? toggleIsChecked = ((ToggleButton)controls[Controls.WaveToggle]).IsChecked;
                    SetCheckedWaveToggle(effect, toggleIsChecked.Value, regionIndex);
                    effect.SetRegionIdByRegionIndex(regionIndex);
                    ClientSetEffect(effect, regionIndex);
                }
            }
            catch (Exception ex)
            {
                ((ToggleButton)controls[Controls.WaveToggle]).IsEnabled = true;
                RzLogger.WriteLogs("Device Name: " + ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name + Environment.NewLine + "Message: " + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Sets a region's wave toggle with its Checked handler detached, turns the state into a
        /// direction string for the current directionType, and saves the state as the default.
        /// While directionType is empty, Direction is not changed.
        /// </summary>
        private void SetCheckedWaveToggle(Contract.LightingEffectsLib.LightingEffects effect, bool? isChecked,int regionIndex)
        {
            var controls = controlDictionary.GetControlDictionary(regionIndex);
            ((ToggleButton)controls[Controls.WaveToggle]).Checked -= WaveToggle_Checked;
            ((ToggleButton)controls[Controls.WaveToggle]).IsChecked = isChecked;
            ((ToggleButton)controls[Controls.WaveToggle]).Checked += WaveToggle_Checked;
            ((ToggleButton)controls[Controls.WaveToggle]).IsEnabled = false;

            switch (directionType)
            {
                case "leftright":
                    // Example: an up-down device checked gives "down", unchecked "up"; a circular
                    // one gives "clock" or "anticlock".
                    effect.Direction = isChecked != null && isChecked.Value ? "right" : "left";
                    break;

                case "updown":
                    effect.Direction = isChecked != null && isChecked.Value ? "down" : "up";
                    break;

                case "clockanticlock":
                    effect.Direction = isChecked != null && isChecked.Value ? "clock" : "anticlock";
                    break;
            }
            // A null state is saved as unchecked.
            defaults.Wave_check = isChecked != null && isChecked.Value;
            SaveUserDefaults();
            ((ToggleButton)controls[Controls.WaveToggle]).IsEnabled = true;
        }

        /// <summary>
        /// Applies the wheel toggle to the region's stored effect and sends it; ignored while no
        /// effect is stored.
        /// </summary>
        private void WheelToggle_Checked(object sender, RoutedEventArgs e)
        {
            int regionIndex = GetRegionIndex((ToggleButton)sender);
            var controls = controlDictionary.GetControlDictionary(regionIndex);
            Contract.LightingEffectsLib.LightingEffects effect = regionEffects[regionIndex];
            try
            {
                if (effect != null)
                {
                    bool? toggleIsChecked = ((ToggleButton)controls[Controls.WheelToggle]).IsChecked;
                    SetCheckedWheelToggle(effect, toggleIsChecked, regionIndex);
                    effect.SetRegionIdByRegionIndex(regionIndex);
                    ClientSetEffect(effect, regionIndex);
                }
            }
            catch (Exception ex)
            {
                ((ToggleButton)controls[Controls.WheelToggle]).IsEnabled = true;
                RzLogger.WriteLogs("Device Name: " + ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name + Environment.NewLine + "Message: " + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Sets a region's wheel toggle with its Checked handler detached, sets the direction and
        /// saves the state as the default.
        /// </summary>
        private void SetCheckedWheelToggle(Contract.LightingEffectsLib.LightingEffects effect, bool? isChecked,int regionIndex)
        {
            var controls = controlDictionary.GetControlDictionary(regionIndex);
            ((ToggleButton)controls[Controls.WheelToggle]).Checked -= WheelToggle_Checked;
            ((ToggleButton)controls[Controls.WheelToggle]).IsChecked = isChecked;
            ((ToggleButton)controls[Controls.WheelToggle]).Checked += WheelToggle_Checked;
            ((ToggleButton)controls[Controls.WheelToggle]).IsEnabled = false;

            // Checked means "anticlock" and unchecked or null means "clock", the reverse of the
            // wave toggle's circular mapping.
            effect.Direction = isChecked != null && isChecked.Value ? "anticlock" : "clock";
            // A null state leaves the saved Wheel_Check as it was, though the direction is still
            // set to "clock".
            if (isChecked != null) defaults.Wheel_Check = isChecked.Value;
            SaveUserDefaults();

            ((ToggleButton)controls[Controls.WheelToggle]).IsEnabled = true;
        }

        /// <summary>
        /// Turns random colors on for the region's stored effect and sends it.
        /// </summary>
        private void RandomColorCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            int regionIndex = GetRegionIndex((CheckBox)sender);
            Contract.LightingEffectsLib.LightingEffects effect = regionEffects[regionIndex];

            if (effect != null) 
            {
                SetCheckedRandomColorCheckBox(effect, true, regionIndex);
                effect.SetRegionIdByRegionIndex(regionIndex);
                ClientSetEffect(effect, regionIndex);
            }
        }

        /// <summary>
        /// Turns random colors off for the region's stored effect and sends it.
        /// </summary>
        private void RandomColorCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            int regionIndex = GetRegionIndex((CheckBox)sender);
            Contract.LightingEffectsLib.LightingEffects effect = regionEffects[regionIndex];

            if (effect != null)
            {
                SetCheckedRandomColorCheckBox(effect, false, regionIndex);
                effect.SetRegionIdByRegionIndex(regionIndex);
                ClientSetEffect(effect, regionIndex);
            }
        }

        /// <summary>
        /// Every checkbox handler is detached while IsChecked is set in code, so this doesn't
        /// recurse through RandomColorCheckBox_Checked or RandomColorCheckBox_Unchecked.
        /// </summary>
        private void SetCheckedRandomColorCheckBox(Contract.LightingEffectsLib.LightingEffects effect, bool isChecked, int regionIndex)
        {
            var controls = controlDictionary.GetControlDictionary(regionIndex);
            ((CheckBox)controls[Controls.RandomColorCheckBox]).Checked -= RandomColorCheckBox_Checked;
            ((CheckBox)controls[Controls.RandomColorCheckBox]).Unchecked -= RandomColorCheckBox_Unchecked;
            ((CheckBox)controls[Controls.RandomColorCheckBox]).IsChecked = isChecked;
            ((CheckBox)controls[Controls.RandomColorCheckBox]).Checked += RandomColorCheckBox_Checked;
            ((CheckBox)controls[Controls.RandomColorCheckBox]).Unchecked += RandomColorCheckBox_Unchecked;
            // Random colors disable both pickers; turning them off enables the pickers again. Only
            // Breathing and Starlight keep a saved random default.
            if (isChecked)
            {
                SetEnabledColorPickers(false, regionIndex);
                if (effect.Effect == "breathing")
                {
                    defaults.Breathing_IsRandom = true;
                }
                else if (effect.Effect == "starlight")
                {
                    defaults.Starlight_IsRandom = true;
                }
                SaveUserDefaults();
                effect.RandomColor = true;
            }
            else
            {
                SetEnabledColorPickers(true, regionIndex);
                if (effect.Effect == "breathing")
                {
                    defaults.Breathing_IsRandom = false;
                }
                else if (effect.Effect == "starlight")
                {
                    defaults.Starlight_IsRandom = false;
                }
                SaveUserDefaults();
                effect.RandomColor = false;
            }
        }

        /// <summary>
        /// Marking the wheel event handled keeps scrolling over a slider from changing its value.
        /// </summary>
        private void Slider_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Spins the button's ellipse, then applies the global effect to every plugged Chroma
        /// device that supports it, each with its own active profile. Global effect is null only
        /// while IsApplyAllEnabled is false, which also disables the button.
        /// </summary>
        private void BtnChroma_Click(object sender, RoutedEventArgs e)
        {
            // Rotate Sign
            Contract.LightingEffectsLib.LightingEffects globalEffect = regionEffects[GlobalRegionIndex];
            // When the template has no ellipse, the transform below is still animated but not
            // attached to anything.
            var chromaEllipse = btnChroma.Template.FindName("chromaEllipse", btnChroma) as Ellipse;
            // Start by creating a RotateTransform, and set some of its properties
            RotateTransform myRotateTransform = new RotateTransform();
            if (chromaEllipse != null)
            {
                chromaEllipse.RenderTransform = myRotateTransform;
                chromaEllipse.RenderTransformOrigin = new Point(0.5, 0.5);
            }
            // Three turns of 360 degrees, each lasting 0.33 s, about one second in all.
            DoubleAnimation myDoubleAnimation = new DoubleAnimation(0, 360, TimeSpan.FromSeconds(0.33)) { RepeatBehavior = new RepeatBehavior(3) };
            myRotateTransform.BeginAnimation(RotateTransform.AngleProperty, myDoubleAnimation);

            // Works on a copy, so the device and profile lists built below do not change the
            // stored global effect.
            Contract.LightingEffectsLib.LightingEffects effect = globalEffect.Clone();
            effect.Devices.Clear();
            effect.Profiles.Clear();

            foreach (Device device in ApplicationSetting.GetApplicationSettingInstance().PlugedDevices)
            {
                // This loop overwrites the shared _deviceInstance field with each plugged device
                // in turn.
                _deviceInstance = DeviceHelper.GetDeviceInstance(device);
                if (LightingEffectsList.Instance().IsChromaEnabledDevice(device) || _deviceInstance.IsChromaEnabled)
                {
                    var plugInSupportedEffects = _deviceInstance.SupportedEffects;
                    var supportedEffects = LightingEffectsList.Instance().GetSupportedEffects(new List<Device> { device });
                    // An empty list counts as allowing every effect, so a device is included
                    // unless a non-empty list leaves the effect out. Example: empty list plus a
                    // plug-in list containing "wave" allows "wave".
                    if ((!supportedEffects.Any() || supportedEffects.Contains(effect.Effect)) && (!plugInSupportedEffects.Any() || plugInSupportedEffects.Contains(effect.Effect)))
                    {
                        // A device with product ID 0xF35 is left out of the set even when it
                        // passes the tests above.
                        if (device.Product_ID != 0xF35)
                        {
                            effect.Device = UtilityFunctions.ConvertDevice(device);
                            effect.Devices.Add(UtilityFunctions.ConvertDevice(device));
                            // A new profile client is created for each device to fetch that
                            // device's active profile.
                            Profile prof = new ProfileControllerClient().GetActiveProfileByDeviceHandle(device.Handle);
                            effect.Profiles.Add(prof);
                        }
                    }
                }
            }

            // No need update this on UI because here we apply to all
            ClientSetEffect(globalEffect, GlobalRegionIndex);
            // Unlike ClientSetEffect, this call runs synchronously on the UI thread and sends the
            // copy that lists every selected device.
            effectsClient.Set(effect);
        }

        /// <summary>
        /// Stores the chosen preset's area in the region's effect and saves its type as the
        /// default; the effect is sent only when e is not null.
        /// </summary>
        private void ListBoxSelectionPreset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int regionIndex = GetRegionIndex((ListBox)sender);
            Contract.LightingEffectsLib.LightingEffects effect = regionEffects[regionIndex];

            try
            {
                if (effect != null)
                {
                    if (sender is ListBox selection)
                    {
                        if (selection.SelectedItem is SelectionPreset selectedItem)
                        {
                            effect.ScreenRect = selectedItem.Area;
                            defaults.Ambient_Type = selectedItem.Type;
                        }
                    }
                    // Saves even when the selection was not a preset, in which case the defaults
                    // are unchanged.
                    SaveUserDefaults();
                    if (!(e is null))
                    {
                        effect.SetRegionIdByRegionIndex(regionIndex);
                        ClientSetEffect(effect, regionIndex);
                    }
                }
            }
            catch (Exception ex)
            {
                RzLogger.WriteLogs("Device Name: " + ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name + Environment.NewLine + "Message: " + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Reads the region's spinner value into the stored effect, saves it as the default and
        /// sends the effect.
        /// </summary>
        private void ColorBoostSpinner_OnValueChanged(object sender, EventArgs e)
        {
            int regionIndex = GetRegionIndex((QuickSpinnerControl)sender);
            var controls = controlDictionary.GetControlDictionary(regionIndex);
            Contract.LightingEffectsLib.LightingEffects effect = regionEffects[regionIndex];

            try
            {
                if (effect != null)
                {
                    UpdateColorBoostSpinner(effect, ((QuickSpinnerControl)controls[Controls.ColorBoostSpinner]).Value, regionIndex);
                    effect.SetRegionIdByRegionIndex(regionIndex);
                    ClientSetEffect(effect, regionIndex);
                }
            }
            catch (Exception ex)
            {
                RzLogger.WriteLogs("Device Name: " + ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name + Environment.NewLine + "Message: " + Environment.NewLine + ex.Message);
            }
        }

        /// <summary>
        /// Sets the spinner with its handler detached, then copies the value into the effect and
        /// the saved defaults.
        /// </summary>
        private void UpdateColorBoostSpinner(Contract.LightingEffectsLib.LightingEffects effect, double value, int regionIndex)
        {
            var controls = controlDictionary.GetControlDictionary(regionIndex);
            ((QuickSpinnerControl)controls[Controls.ColorBoostSpinner]).OnValueChanged -= ColorBoostSpinner_OnValueChanged;
            ((QuickSpinnerControl)controls[Controls.ColorBoostSpinner]).Value = value;
            ((QuickSpinnerControl)controls[Controls.ColorBoostSpinner]).OnValueChanged += ColorBoostSpinner_OnValueChanged;
            // BoostLevel is a float, so the double value is narrowed here.
            effect.BoostLevel = (float)value;
            defaults.Audio_ColorBoost = value;
            SaveUserDefaults();
        }

        /// <summary>
        /// Builds, for each region, the same set of Controls keys mapped to that region's named
        /// elements, so every handler can work on any region through one lookup.
        /// </summary>
        private void LoadControlDictionary()
        {
            Dictionary<int, Dictionary<Controls, FrameworkElement>> controlDictionary = new Dictionary<int, Dictionary<Controls, FrameworkElement>>();
            Dictionary<Controls, FrameworkElement> globalRegion = new Dictionary<Controls, FrameworkElement>()
            {
                {Controls.ComboBoxEffects,ComboBoxEffects },
                {Controls.FirstColorStack,FirstColorStack},
                {Controls.ColorPicker1,ColorPicker1},
                {Controls.SecondColorStack,SecondColorStack},
                {Controls.ColorPicker2,ColorPicker2},
                {Controls.RandomColorCheckBox, RandomColorCheckBox},
                {Controls.WavesStack,WavesStack},
                {Controls.WaveToggle,WaveToggle},
                {Controls.SliderStack,SliderStack},
                {Controls.DurationSlider,DurationSlider},
                {Controls.ScreenRegionStack,ScreenRegionStack},
                {Controls.ListBoxSelectionPreset,ListBoxSelectionPreset},
                {Controls.ColorBoostStack,ColorBoostStack},
                {Controls.ColorBoostSpinner,ColorBoostSpinner},
                {Controls.RainbowColorStack,RainbowColorStack},
                {Controls.AudioMeterColorPicker,AudioMeterColorPicker},
                {Controls.WheelStack,WheelStack},
                {Controls.WheelToggle,WheelToggle},
            };

            Dictionary<Controls, FrameworkElement> pumpRegion = new Dictionary<Controls, FrameworkElement>()
            {
                {Controls.ComboBoxEffects,ComboBoxEffectsP },
                {Controls.FirstColorStack,FirstColorStackP},
                {Controls.ColorPicker1,ColorPickerP1},
                {Controls.SecondColorStack,SecondColorStackP},
                {Controls.ColorPicker2,ColorPickerP2},
                {Controls.RandomColorCheckBox, RandomColorCheckBoxP},
                {Controls.WavesStack,WavesStackP},
                {Controls.WaveToggle,WaveToggleP},
                {Controls.SliderStack,SliderStackP},
                {Controls.DurationSlider,DurationSliderP},
                {Controls.ScreenRegionStack,ScreenRegionStackP},
                {Controls.ListBoxSelectionPreset,ListBoxSelectionPresetP},
                {Controls.ColorBoostStack,ColorBoostStackP},
                {Controls.ColorBoostSpinner,ColorBoostSpinnerP},
                {Controls.RainbowColorStack,RainbowColorStackP},
                {Controls.AudioMeterColorPicker,AudioMeterColorPickerP},
                {Controls.WheelStack,WheelStackP},
                {Controls.WheelToggle,WheelToggleP},
            };
            Dictionary<Controls, FrameworkElement> fanRegion = new Dictionary<Controls, FrameworkElement>()
            {
                {Controls.ComboBoxEffects,ComboBoxEffectsF },
                {Controls.FirstColorStack,FirstColorStackF},
                {Controls.ColorPicker1,ColorPickerF1},
                {Controls.SecondColorStack,SecondColorStackF},
                {Controls.ColorPicker2,ColorPickerF2},
                {Controls.RandomColorCheckBox, RandomColorCheckBoxF},
                {Controls.WavesStack,WavesStackF},
                {Controls.WaveToggle,WaveToggleF},
                {Controls.SliderStack,SliderStackF},
                {Controls.DurationSlider,DurationSliderF},
                {Controls.ScreenRegionStack,ScreenRegionStackF},
                {Controls.ListBoxSelectionPreset,ListBoxSelectionPresetF},
                {Controls.ColorBoostStack,ColorBoostStackF},
                {Controls.ColorBoostSpinner,ColorBoostSpinnerF},
                {Controls.RainbowColorStack,RainbowColorStackF},
                {Controls.AudioMeterColorPicker,AudioMeterColorPickerF},
                {Controls.WheelStack,WheelStackF},
                {Controls.WheelToggle,WheelToggleF},
            };

            controlDictionary.Add(GlobalRegionIndex, globalRegion);
            controlDictionary.Add(PumpRegionIndex, pumpRegion);
            controlDictionary.Add(FanRegionIndex, fanRegion);
            // Every region must list every key the handlers look up, otherwise the indexer throws
            // KeyNotFoundException.
            this.controlDictionary = new ControlDictionary(controlDictionary);
        }

        /// <summary>
        /// Maps any control in the panel to its region by walking up to the nearest Grid whose Tag
        /// is set. The XAML tags the three Grids "-1", "0" and "1", matching GlobalRegionIndex,
        /// PumpRegionIndex and FanRegionIndex. If neither a tagged Grid nor a tagged StackPanel is
        /// found, the control is treated as global.
        /// </summary>
        private int GetRegionIndex<T>(T sender) where T : DependencyObject
        {
            var gridParent = FindParent<Grid>(sender);
            if (gridParent?.Tag != null)
            {
                // Convert.ToInt32 turns the tag text into the region index, for example "0" gives
                // PumpRegionIndex; a tag that is not a number throws FormatException.
                return Convert.ToInt32(gridParent.Tag);
            }
            // Only reached when no tagged Grid exists above the control.
            var stackBarParent = FindParent<StackPanel>(sender);
            if (stackBarParent?.Tag != null)
            {
                return Convert.ToInt32(stackBarParent.Tag);
            }
            return GlobalRegionIndex;
        }

        /// <summary>
        /// Walks the visual tree upward and returns the first ancestor of type T whose Tag is set,
        /// skipping untagged ones; returns null at the root.
        /// </summary>
        private static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            // Reached at the top of the tree, or for a control that is not connected to a visual
            // tree.
            if (parentObject == null) return null;

            //check if the parent matches the type we're looking for
            if (parentObject is T parent && ((FrameworkElement)parentObject).Tag != null)
            {
                return parent;
            }
            else
            {
                //use recursion to proceed with next level
                return FindParent<T>(parentObject);
            }
        }

        /// <summary>
        /// Writes the remembered choices back to the file the constructor reads them from.
        /// </summary>
        private void SaveUserDefaults()
        {
            try
            {
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(defaults.GetType());
                // XmlWriter.Create overwrites the whole file on each call; any failure is logged
                // and the values stay only in memory until the next successful save.
                using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(UtilityFunctions.GetUISettingsPath() + "\\QuickEffectUserValues.xml", new System.Xml.XmlWriterSettings { Indent = true }))
                {
                    serializer.Serialize(writer, defaults);
                }
            }
            catch (Exception ex)
            {
                RzLogger.WriteLogs("Device Name: " + ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name + Environment.NewLine + "Message: " + Environment.NewLine + ex.Message);
            }
        }
    }
}
