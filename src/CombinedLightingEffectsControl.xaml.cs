/*
 * Hosts a WPF panel that switches a device's lighting between two views: a quick-effects view,
 * hosted as a child LightingEffectsControl in contentGrid, and an advanced Chroma Studio view. It
 * also lets the user pick a light pack from a combo box. The shared LightingStore singleton
 * supplies pack data, and its LightPacsChanged and LightPacSelected events drive the combo box
 * contents and selection, while user picks flow back through SelectLightPac. Device and
 * application event clients push pack switches, quick-effect changes and running Chroma app
 * updates; handlers are removed before being added so repeated loads do not stack them, and Unload
 * detaches them. Work arriving off the UI thread goes through the Dispatcher before touching
 * controls, and _isCallFromSignalR marks programmatic selections so the selection handler does not
 * send them back to the store.
 */
using Contract.Common;
using Contract.LightingEffectsLib;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Configurator;
using Ixtelin.Synapse3.Configurator.Plugins;
using Ixtelin.Synapse3.ElsaStore;
using Ixtelin.Synapse3.Logging;
using Ixtelin.Synapse3.Model;
using Ixtelin.Synapse3.ViewModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Ixtelin.Synapse3.ElsaControls
{
    /// <summary>
    /// Interaction logic for CombinedLightingEffects.xaml
    /// </summary>
    public partial class CombinedLightingEffectsControl : UserControl
    {
        /// <summary>
        /// Fetched again from getInstance in OnLoad; Unload detaches OnLightPacSwitched from
        /// whatever instance this holds at that time.
        /// </summary>
        private DeviceEventsClient _deviceEventsClient;
        /// <summary>
        /// True while the combo box has never been filled; LightPacsCmb_SelectionChanged consumes
        /// it on the first selection change and then clears it.
        /// </summary>
        private bool isFirstLoad = true;
        /// <summary>
        /// Set around programmatic SelectedIndex assignments so LightPacsCmb_SelectionChanged
        /// ignores them instead of selecting the same pack again in the store.
        /// </summary>
        private bool _isCallFromSignalR;
        /// <summary>
        /// Cached installed-module check, refreshed in LightPacsChanged and ToggleButton_Click;
        /// SetQuickAdvanceMode reads it to choose between the Chroma Studio panel and the install
        /// prompt.
        /// </summary>
        private bool _isChromaInstalled;
        private LightingStore _lightingStore;
        private readonly ApplicationEventsClient _applicationEventsClient;

        /// <summary>
        /// Resource key for the help tooltip content, defaulting to "tooltipeffects"; a new value
        /// rebinds the tooltip through OnTooltipResourceChanged.
        /// </summary>
        public static readonly DependencyProperty
        TooltipResourceNameProperty =
            DependencyProperty.Register("TooltipResourceName",
                typeof(string),
                typeof(CombinedLightingEffectsControl),
                new PropertyMetadata("tooltipeffects", OnTooltipResourceChanged)
                );

        public string TooltipResourceName
        {
            get => (string)GetValue(TooltipResourceNameProperty);
            set => SetValue(TooltipResourceNameProperty, value);
        }



        /// <summary>
        /// Uses a dynamic resource reference, so the tooltip text follows later resource dictionary
        /// changes; if d is some other type the cast yields null and nothing happens.
        /// </summary>
        private static void OnTooltipResourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as CombinedLightingEffectsControl)?.HelpBtnTooltip.SetResourceReference(ContentProperty, e.NewValue);
        }

        public CombinedLightingEffectsControl()
        {
            // Must run first, because HelpBtnTooltip and the other named controls used below are
            // created by it.
            this.InitializeComponent();

            _deviceEventsClient = DeviceEventsClient.getInstance();
            this.Loaded += CombinedLightingEffects_Loaded;
            this.Unloaded += CombinedLightingEffectsCtl_Unloaded;

            _applicationEventsClient = ApplicationEventsClient.getInstance();
            // A property-changed callback does not fire for the default value, so the default key
            // is applied here explicitly.
            HelpBtnTooltip.SetResourceReference(ContentProperty, TooltipResourceName);
            this._lightingStore = LightingStore.GetInstance;
            this._lightingStore.LightPacsChanged += LightPacsChanged;
            this._lightingStore.LightPacSelected += LightPacSelected;

            // Packs load on a worker thread without being awaited; the results reach this control
            // through the LightPacsChanged handler subscribed just above.
            Task.Run(async () => await _lightingStore.LoadLightPacs());
        }

        /// <summary>
        /// Called by the host when the panel is shown: recomputes the first-load flag, refreshes
        /// the running-app banner, builds a fresh quick-effects child bound to this DataContext,
        /// and attaches event handlers again.
        /// </summary>
        public void OnLoad()
        {
            // Example: when the panel is shown again and the combo box already holds three packs,
            // Items.Count is 3, so the flag is false and the next selection change counts as a
            // user pick.
            isFirstLoad = LightPacsCmb.Items.Count == 0;
            this.CheckIfAnyChromaAppRunning();

            LightingEffectsControl lightingEffectsControl = null;

            // Invoke is synchronous, so the child exists on the UI thread and the local is
            // assigned before its OnLoad is called below.
            this.Dispatcher.Invoke(() =>
            {
                lightingEffectsControl = new LightingEffectsControl { DataContext = this.DataContext };
                contentGrid.Content = lightingEffectsControl;
            });
            lightingEffectsControl?.OnLoad();

            _deviceEventsClient = DeviceEventsClient.getInstance();

            // Removing before adding keeps one subscription no matter how often OnLoad runs;
            // removing a handler that is not attached does nothing.
            _applicationEventsClient.OnQuickEffectsChangedChanged -= OnQuickEffectsChangedChanged;
            _applicationEventsClient.OnQuickEffectsChangedChanged += OnQuickEffectsChangedChanged;
            _deviceEventsClient.OnLightPacSwitched -= OnLightPacSwitched;
            _deviceEventsClient.OnLightPacSwitched += OnLightPacSwitched;
        }

        /// <summary>
        /// Handler for the store's LightPacsChanged: snapshots the packs, chroma state and selected
        /// pack, refills the combo box on the UI thread, restores the selection, then sets the
        /// quick or advanced view. The load argument is not read.
        /// </summary>
        public void LightPacsChanged(bool load)
        {
            try
            {
                // Match is a case-insensitive substring test on the module name, the same test
                // that ToggleButton_Click and OnOffAdvancedLighting make.
                _isChromaInstalled = ApplicationSetting._instance.OptionalInstalledModules.Any(x =>
                         x.Name.ToUpper(CultureInfo.InvariantCulture).Contains(Constants.IXTELIN_CHROMA_MODULE));

                // ToList copies the packs into a List, which provides FindIndex and gives the
                // combo box and the index search one shared snapshot.
                var lightPacs = _lightingStore.LightPacs.ToList();

                var chromaEnabled = _lightingStore.IsChromaEnabled;
                var activeLightPac = _lightingStore.SelectedLightPac;
                this.Dispatcher.Invoke(() =>
                {
                    if (lightPacs != null)
                    {
                        LightPacsCmb.ItemsSource = lightPacs;
                        // An empty pack list hides the combo box instead of showing it empty.
                        LightPacsCmb.Visibility = !lightPacs.Any() ? Visibility.Collapsed : Visibility.Visible;
                    }
                });

                // If the active pack's Guid is not in the list, FindIndex returns -1, which clears
                // the combo box selection.
                if (activeLightPac != null && lightPacs.Any())
                {
                    int index = lightPacs.FindIndex(x => x.Guid.Equals(activeLightPac.Guid));
                    // Because Invoke waits, the flag stays true for the whole assignment and for
                    // the SelectionChanged event it raises.
                    _isCallFromSignalR = true;
                    this.Dispatcher.Invoke(() =>
                    {
                        LightPacsCmb.SelectedIndex = index;
                    });
                    _isCallFromSignalR = false;
                }
                // Runs after the items are set, so the single-pack check inside
                // SetQuickAdvanceMode sees the new item count.
                SetQuickAdvanceMode(chromaEnabled);

            }
            catch (Exception ex)
            {
                // Any failure during the refresh is logged and swallowed, so the exception does
                // not reach the store that raised the event.
                RzLogger.WriteLogs("Chroma Studio Load UI Exception: " + Environment.NewLine + ex.ToString());
            }
        }

        /// <summary>
        /// Raised when the set of running Chroma SDK apps changes; it only refreshes the banner.
        /// </summary>
        async Task OnChromSDKAppUpdated()
        {
            this.CheckIfAnyChromaAppRunning();
        }

        /// <summary>
        /// Rebuilds the running-app banner in the new culture and reloads the advanced-effect
        /// description from resources.
        /// </summary>
        public void UtilityFunctions_LanguageChanged()
        {
            this.CheckIfAnyChromaAppRunning();
            txtAdvancedEffectDetails.Text = Application.Current.TryFindResource("QuickEffectsDetails").ToString();
        }



        /// <summary>
        /// If the tutorial popup is still open when the panel unloads, it is closed and the
        /// tutorial flag is cleared and saved, as a click on the popup would do, so the next Loaded
        /// does not show it.
        /// </summary>
        private void CombinedLightingEffectsCtl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (popUpIxtelinHypershiftLighting.Visibility == Visibility.Visible)
            {
                popUpIxtelinHypershiftLighting.Visibility = Visibility.Hidden;
                animationIxtelinHypershift.Visibility = Visibility.Hidden;
                ApplicationSetting.GetApplicationSettingInstance().IsAdvanceLightingTutorial = false;
                UtilityFunctions.UpdateSetting();
            }
        }

        /// <summary>
        /// A pack switched outside this panel is selected in the store with both the switch and
        /// modify flags set.
        /// </summary>
        private async void OnLightPacSwitched(Guid pacGuid)
        {
            await _lightingStore.SelectLightPacAsync(pacGuid, callSwitch: true, callModify: true);
        }

        /// <summary>
        /// Handler for the store's LightPacSelected. With load true it mirrors the pick into
        /// settings and the combo box; with load false it stores the Guid in settings and activates
        /// the pack through a LightingEffectsClient. An empty store or a null pack is ignored.
        /// </summary>
        private void LightPacSelected(LightingEffects pac, bool load)
        {
            if (!_lightingStore.LightPacs.Any() || pac == null)
            {
                return;
            }

            if (load)
            {
                // BeginInvoke queues the update without waiting, so the flag is set and cleared
                // inside the queued action, where the assignment actually runs.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The index is looked up when the queued action runs, against the store's
                    // packs at that moment; a missing Guid gives -1 and clears the selection.
                    var index = _lightingStore.LightPacs.ToList().FindIndex(x => x.Guid.Equals(pac.Guid));
                    _isCallFromSignalR = true;
                    ApplicationSetting.GetApplicationSettingInstance().SelectedLightingPac = pac.Guid;
                    LightPacsCmb.SelectedIndex = index;
                    _isCallFromSignalR = false;
                }));
            }
            else
            {
                ApplicationSetting.GetApplicationSettingInstance().SelectedLightingPac = pac.Guid;
                // The client is disposed as soon as SetActive returns.
                using (var lightingClient = new LightingEffectsClient())
                {
                    lightingClient.SetActive(pac);
                }
            }
        }

        /// <summary>
        /// Shows the quick-effects grid when Chroma is off. When Chroma is on, it shows the Chroma
        /// Studio panel or the install prompt, depending on _isChromaInstalled, and locks the combo
        /// box when it holds a single pack. ToggleButton_Click lays out the same views when the
        /// user clicks.
        /// </summary>
        private void SetQuickAdvanceMode(bool isChromaEnabled)
        {
            this.Dispatcher.Invoke(() =>
            {
                tglLightingButton.IsChecked = isChromaEnabled;

                // Convert.ToBoolean gives false for a null IsChecked, so an indeterminate toggle
                // counts as quick mode.
                if (!Convert.ToBoolean(this.tglLightingButton.IsChecked))
                {
                    this.contentGrid.Visibility = Visibility.Visible;
                    this.txtQuickEffectDetails.Visibility = Visibility.Visible;
                    this.txtAdvancedEffectDetails.Visibility = Visibility.Collapsed;
                    this.stkChromaStudio.Visibility = Visibility.Collapsed;
                    this.stkInstallChromaStudio.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.contentGrid.Visibility = Visibility.Collapsed;

                    if (_isChromaInstalled == true)
                    {
                        this.stkChromaStudio.Visibility = Visibility.Visible;
                        this.txtAdvancedEffectDetails.Visibility = Visibility.Visible;
                        this.stkInstallChromaStudio.Visibility = Visibility.Collapsed;
                        this.txtQuickEffectDetails.Visibility = Visibility.Collapsed;

                    }
                    else
                    {
                        this.txtAdvancedEffectDetailsInstall.Visibility = Visibility.Visible;
                        this.stkChromaStudio.Visibility = Visibility.Collapsed;
                        this.stkInstallChromaStudio.Visibility = Visibility.Visible;
                        this.txtQuickEffectDetails.Visibility = Visibility.Collapsed;

                    }
                    // Both controls are enabled first; then the combo box is disabled again when
                    // it holds exactly one pack, since there is nothing to switch to.
                    LightPacsCmb.IsEnabled = btnChromaStudio.IsEnabled = true;
                    if (this.LightPacsCmb.Items.Count == 1)
                    {
                        this.LightPacsCmb.IsEnabled = false;
                    }

                    RefreshConnectedChromaDevices();
                }
            });
        }

        /// <summary>
        /// Attaches the language, running-app and quick-effect handlers each time the control
        /// loads, removing them first so reloads do not duplicate them, and shows the tutorial
        /// popup when the setting asks for it.
        /// </summary>
        private void CombinedLightingEffects_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                UtilityFunctions.LanguageChange -= UtilityFunctions_LanguageChanged;
                UtilityFunctions.LanguageChange += UtilityFunctions_LanguageChanged;
                _applicationEventsClient.OnChromSDKAppUpdated -= OnChromSDKAppUpdated;
                _applicationEventsClient.OnChromSDKAppUpdated += OnChromSDKAppUpdated;
                _applicationEventsClient.OnQuickEffectsChangedChanged -= OnQuickEffectsChangedChanged;
                _applicationEventsClient.OnQuickEffectsChangedChanged += OnQuickEffectsChangedChanged;
                if (ApplicationSetting.GetApplicationSettingInstance().IsAdvanceLightingTutorial)
                {
                    popUpIxtelinHypershiftLighting.Visibility = Visibility.Visible;
                    animationIxtelinHypershift.Visibility = Visibility.Visible;
                }
                // Any exception in these steps is caught below and logged together with the
                // current device's name.
                txtAdvancedEffectDetails.Text = Application.Current.TryFindResource("QuickEffectsDetails").ToString();
            }
            catch (Exception ex)
            {
                RzLogger.WriteLogs("Device Name: " + ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name + Environment.NewLine + "Exception: " + Environment.NewLine + ex.ToString());
            }
        }

        /// <summary>
        /// Does nothing until a DataContext is set. Otherwise it asks the Chroma SDK client for
        /// running apps, shows the notification when the list is non-empty, and formats the message
        /// with the first app; for an empty list FirstOrDefault gives null and String.Format
        /// inserts an empty string.
        /// </summary>
        private void CheckIfAnyChromaAppRunning()
        {
            if (DataContext == null)
                return;
            using (var chromaClient = new ChromaSDKClient())
            {
                var appList = chromaClient.GetRunningChromaApps();
                this.Dispatcher.Invoke(() =>
                {
                    ChromaAppNotification.Visibility = appList.Any() ? Visibility.Visible : Visibility.Collapsed;
                    UnFormattedText.Text = String.Format(UpdateTranslations(), appList.FirstOrDefault());
                });
            }
        }

        /// <summary>
        /// Takes the ChromaAppRunning format string from the English dictionary when the culture is
        /// exactly "en-US" and from the other-language dictionary otherwise; First throws when the
        /// key is absent.
        /// </summary>
        public String UpdateTranslations()
        {
            string formattedStringValue;
            if (ApplicationSetting.GetApplicationSettingInstance().CurrentCulture == "en-US")
            {
                formattedStringValue =
                    ApplicationSetting.GetApplicationSettingInstance().EnglishDictionary.First(x => x.Key == "ChromaAppRunning")
                        .Value;
            }
            else
            {
                formattedStringValue =
                    ApplicationSetting.GetApplicationSettingInstance().OthersDictionary.First(x => x.Key == "ChromaAppRunning")
                        .Value;
            }
            return formattedStringValue;
        }

        /// <summary>
        /// A quick-effect change on the device shown here switches the panel back to quick mode;
        /// changes for any other product ID are ignored.
        /// </summary>
        private void OnQuickEffectsChangedChanged(Device device, Contract.LightingEffectsLib.LightingEffects effectChanged)
        {
            if (device.Product_ID != ApplicationSetting._instance.CurrentDevice.Product_ID)
            {
                return;
            }

            SetQuickAdvanceMode(false);
        }

        private void HelpBtn_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btnChromaStudio_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            var dynamicMenu = (DynamicTabMenuControl.TabMenu)window.FindName("MainTabMenu");
            var dynamicVM = (TabMenuVM)dynamicMenu.DataContext;
            // Replaces the main tab menu's current plugin with the Chroma module, so the window
            // must hold a MainTabMenu whose DataContext is a TabMenuVM; Type is the first key
            // whose dictionary value is 21, or null if none matches.
            dynamicVM.CurentPlugin = new PluginModel
            {
                Name = Application.Current.TryFindResource((Constants.IXTELIN_CHROMA_MODULE)).ToString().ToUpper(CultureInfo.InvariantCulture),
                PluginCode = Constants.IXTELIN_CHROMA_MODULE,
                Type = UtilityFunctions.pluginListDictionary.Where(p => p.Value == 21).Select(p => p.Key).FirstOrDefault()
            };

        }

        private void LightPacsCmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The first selection change after OnLoad comes from filling or restoring the combo
            // box, not from the user, so it is swallowed; OnLoad sets this flag only while the
            // combo box is still empty, so a panel shown again lets the user's first pick through.
            if (isFirstLoad)
            {
                isFirstLoad = false;
                e.Handled = true;
                return;
            }
            // Selections made by LightPacsChanged or LightPacSelected carry this flag and stop
            // here.
            if (_isCallFromSignalR)
            {
                e.Handled = true;
                return;
            }
            if (sender is ComboBox comboBox)
            {
                if (comboBox.SelectedItem is LightingEffects pac)
                {
                    // Choosing the pack already stored in settings sends nothing; a different pick
                    // goes to the store with callSelect false and callModify true.
                    if (!pac.Guid.Equals(ApplicationSetting.GetApplicationSettingInstance().SelectedLightingPac))
                        _lightingStore.SelectLightPac(pac.Guid, callSelect: false, callModify: true);
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Hovering opens the tooltip to the right of the help button and leaving closes it; a
        /// mouse-up reopens it the same way.
        /// </summary>
        private void helpBtn_MouseEnter(object sender, MouseEventArgs e)
        {
            HelpBtnTooltip.IsOpen = true;
            HelpBtnTooltip.PlacementTarget = helpBtn;
            HelpBtnTooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
        }

        private void helpBtn_MouseLeave(object sender, MouseEventArgs e)
        {
            HelpBtnTooltip.IsOpen = false;
        }

        private void helpBtn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            HelpBtnTooltip.IsOpen = true;
            HelpBtnTooltip.PlacementTarget = helpBtn;
            HelpBtnTooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
        }


        /// <summary>
        /// Stores the advanced lighting state. If the Chroma module is not installed it only logs;
        /// otherwise it tells the lighting service to enable or disable Chroma Studio and to record
        /// the last effect, then updates the store. ToggleButton_Click awaits it after the view has
        /// already switched.
        /// </summary>
        private async Task OnOffAdvancedLighting(bool value)
        {
            if (!ApplicationSetting._instance.OptionalInstalledModules.Any(x => x.Name.ToUpper(CultureInfo.InvariantCulture).Contains(Constants.IXTELIN_CHROMA_MODULE)))
            {
                RzLogger.WriteLine("Chroma Studio is not insatlled");
                return;
            }

            using (var lightingClient = new LightingEffectsClient())
            {
                await lightingClient.SetEnableChromaStudio(value);

                await lightingClient.SetLastEffect(value);
            }

            // Reached only after both service calls complete; if either one throws, the store is
            // not updated.
            _lightingStore.ChangeOnOffAdvancedLighting(value);


        }

        /// <summary>
        /// Returns at once unless the Chroma Studio panel is visible. Otherwise it builds a
        /// Product_ID_Edition_ID key for each plugged device that Chroma supports, either by the
        /// effects list or by its device instance; for example, product 5 with edition 2 becomes
        /// "5_2".
        /// </summary>
        private void RefreshConnectedChromaDevices()
        {
            var result = new List<string>();
            if (stkChromaStudio.Visibility != Visibility.Visible)
            {
                return;
            }
            foreach (Device device in ApplicationSetting.GetApplicationSettingInstance().PlugedDevices)
            {
                DeviceInstance instance = Common.DeviceHelper.GetDeviceInstance(device);
                if (LightingEffectsList.Instance().IsChromaEnabledDevice(device) || instance.IsChromaEnabled)
                {
                    result.Add(device.Product_ID + "_" + device.Edition_ID);
                }
            }
        }

        /// <summary>
        /// Switches to the plugin whose dictionary value is 0, titled from the topBarSynapse
        /// resource, then selects tab index 1 in the window's pluginContent, whose content must
        /// implement CommonNavigationalPropertiesInterface.
        /// </summary>
        private void btnChromaInstall_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            var dynamicMenu = (DynamicTabMenuControl.TabMenu)window.FindName("MainTabMenu");
            var dynamicVM = (TabMenuVM)dynamicMenu.DataContext;
            dynamicVM.CurentPlugin = new PluginModel
            {
                Name = Application.Current.TryFindResource("topBarSynapse").ToString().ToUpper(CultureInfo.InvariantCulture),
                PluginCode = UtilityFunctions.pluginListDictionary.Where(p => p.Value == 0).Select(p => p.Key).FirstOrDefault(),
                Type = UtilityFunctions.pluginListDictionary.Where(p => p.Value == 0).Select(p => p.Key).FirstOrDefault()
            };
            var contentControl = (ContentControl)window.FindName("pluginContent");
            ((CommonNavigationalPropertiesInterface)contentControl.Content).SelectedTab = 1;
        }
        /// <summary>
        /// Runs after the toggle has flipped IsChecked, so the checked state is the new mode. The
        /// view changes at once, then OnOffAdvancedLighting stores the new state; isChromaEnable
        /// stays false on the quick-mode path.
        /// </summary>
        private async void ToggleButton_Click(object sender, RoutedEventArgs e)
        {
            bool isChromaEnable = false;
            if (!Convert.ToBoolean(tglLightingButton.IsChecked))
            {
                this.contentGrid.Visibility = Visibility.Visible;
                this.txtQuickEffectDetails.Visibility = Visibility.Visible;
                this.txtAdvancedEffectDetails.Visibility = Visibility.Collapsed;
                this.stkChromaStudio.Visibility = Visibility.Collapsed;
                this.stkInstallChromaStudio.Visibility = Visibility.Collapsed;
            }
            else
            {

                // Installation is checked again here instead of reusing the value cached by
                // LightPacsChanged.
                _isChromaInstalled = ApplicationSetting._instance.OptionalInstalledModules.Any(x =>
                             x.Name.ToUpper(CultureInfo.InvariantCulture).Contains(Constants.IXTELIN_CHROMA_MODULE));
                this.contentGrid.Visibility = Visibility.Collapsed;
                if (_isChromaInstalled == true)
                {
                    this.stkChromaStudio.Visibility = Visibility.Visible;
                    this.txtAdvancedEffectDetails.Visibility = Visibility.Visible;
                    this.stkInstallChromaStudio.Visibility = Visibility.Collapsed;
                    this.txtQuickEffectDetails.Visibility = Visibility.Collapsed;

                }
                else
                {
                    this.txtAdvancedEffectDetailsInstall.Visibility = Visibility.Visible;
                    this.stkChromaStudio.Visibility = Visibility.Collapsed;
                    this.stkInstallChromaStudio.Visibility = Visibility.Visible;
                    this.txtQuickEffectDetails.Visibility = Visibility.Collapsed;

                }
                LightPacsCmb.IsEnabled = btnChromaStudio.IsEnabled = true;
                if (this.LightPacsCmb.Items.Count == 1)
                {
                    this.LightPacsCmb.IsEnabled = false;
                }
                isChromaEnable = true;
                RefreshConnectedChromaDevices();
            }
            await OnOffAdvancedLighting(isChromaEnable);
        }

        /// <summary>
        /// Clicking the tutorial popup hides it and saves the cleared tutorial flag so it does not
        /// reappear on later loads.
        /// </summary>
        private void popUpIxtelinHypershiftLighting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            popUpIxtelinHypershiftLighting.Visibility = Visibility.Hidden;
            animationIxtelinHypershift.Visibility = Visibility.Hidden;
            ApplicationSetting.GetApplicationSettingInstance().IsAdvanceLightingTutorial = false;
            UtilityFunctions.UpdateSetting();


        }

        /// <summary>
        /// Starts the tutorial storyboard when the animation element becomes visible and stops it
        /// when it is hidden; Compose hands off from any running animation, and the controllable
        /// flag lets Stop act on it.
        /// </summary>
        private void animationIxtelinHypershift_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            BeginStoryboard storyboard = (BeginStoryboard)this.TryFindResource("LightingAnimationStoryboard");
            if (storyboard == null) return;
            if ((Boolean)e.NewValue)
                storyboard.Storyboard.Begin(sender as FrameworkElement, HandoffBehavior.Compose, true);
            else
                storyboard.Storyboard.Stop(sender as FrameworkElement);
        }

        /// <summary>
        /// Called by the host when the panel is removed: drops the quick-effects child and detaches
        /// the handlers that OnLoad and the Loaded handler attached.
        /// </summary>
        public void Unload()
        {
            contentGrid.Content = null;
            UtilityFunctions.LanguageChange -= UtilityFunctions_LanguageChanged;

            if (_deviceEventsClient != null)
            {
                _deviceEventsClient.OnLightPacSwitched -= OnLightPacSwitched;
            }
            if (_applicationEventsClient != null)
            {
                _applicationEventsClient.OnChromSDKAppUpdated -= OnChromSDKAppUpdated;
                _applicationEventsClient.OnQuickEffectsChangedChanged -= OnQuickEffectsChangedChanged;
            }
        }

        /// <summary>
        /// If the Chroma broadcaster plugin is already current, a new configurator host loads it
        /// from the base directory and resets its tab control to the first tab. Otherwise the
        /// broadcaster is looked up among all plugins and made current. The first check ignores
        /// case and culture; the loop compares codes exactly.
        /// </summary>
        private void BtnChromaApp_Click(object sender, RoutedEventArgs e)
        {
            var dynamicVM = (TabMenuVM)((DynamicTabMenuControl.TabMenu)Window.GetWindow(Application.Current.MainWindow).FindName("MainTabMenu")).DataContext;
            if (dynamicVM.CurentPlugin.PluginCode.Equals(Constants.IXTELIN_CHROMABROADCASTER_MODULE,StringComparison.InvariantCultureIgnoreCase))
            {
                var host = new RzConfiguratorHost();
                string baseDir = UtilityFunctions.GetBaseDirectoryPath();
                host.Initialize(baseDir);
                var plugin = host.GetPlugin(Constants.IXTELIN_CHROMABROADCASTER_MODULE);
                if (plugin != null)
                {
                    ((TabControl)((PluginBase)plugin).GetUiContent().Content).SelectedIndex = 0;
                }
            }
            else
            {
                // Stops at the first plugin whose code matches; if none matches, the current
                // plugin stays as it is.
                foreach (var t in dynamicVM.GetAllPlugins?.ToList())
                {
                    if (t.PluginCode == Constants.IXTELIN_CHROMABROADCASTER_MODULE)
                    {
                        dynamicVM.CurentPlugin = t;
                        return;
                    }
                }
            }
        }
    }
}
