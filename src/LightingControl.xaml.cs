/*
 * Shows and edits when a device's lighting switches off, either when the display turns off or
 * after a number of idle minutes, and acts on those settings while the control is loaded.
 * SetAndLoadDevice fetches the stored settings for the current device, through the basic client in
 * basic mode or the advanced client otherwise, and copies them into the view model and controls;
 * checkbox clicks and slider changes write the whole setting back. The advanced client holds the
 * idle time in seconds while the slider shows minutes, so reads divide by 60 and writes multiply
 * by 60. While the control is loaded, a one-second timer compares input idle time against the
 * configured minutes, and a display-power event handles monitor changes. Both share isLightingOff
 * and, outside basic mode, send an LED power state for the device. AndMultiValueConverter combines
 * two booleans for bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Ixtelin.Synapse3.ElsaStore;
using Contract.Common;
using Ixtelin.Synapse3.Logging;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Configurator.Plugins;
using Ixtelin.Synapse3.ElsaViewModel;
using Contract.Basic.LedPowerSettings;
using Microsoft.WindowsAPICodePack;
using Microsoft.WindowsAPICodePack.ApplicationServices;
using System.ComponentModel;
using System.Threading.Tasks;
using Contract.LedPowerSettingsLib;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using Contract.LedPowerStateLib;
using Ixtelin.Synapse3.Model;

namespace Ixtelin.Synapse3.ElsaControls
{
    public partial class LightingControl : UserControl
    {
        /// <summary>
        /// Last rounded slider value. CalculateAccelerationValue compares against it to decide
        /// whether to round down or up, and DataContextChanged resets it after loading a value.
        /// </summary>
        double previousValue = 0.0;
        ProfileStore _profileStore;
        NavigationStore _navigationStore;
        /// <summary>
        /// Profile attached to every advanced settings write. It is refreshed from the profile
        /// store in OnLoad and whenever the view model's LightingModel changes.
        /// </summary>
        public Profile GetSetProfile { get; set; }
        DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Whether lighting has been switched off by the idle timer or by the display turning off.
        /// Both paths read and write it, so the last one to run decides which transition the next
        /// event can make.
        /// </summary>
        private bool isLightingOff = false;
        /// <summary>
        /// Device whose settings are shown. SetAndLoadDevice sets it, and the timer and display
        /// handlers do nothing while it is null.
        /// </summary>
        private DeviceInfo objDevice;
        private BasicLedPowerSettingsClient _basicLedClient;
        private LedPowerSettingsClient _advancePowerSettingsClient;
        private BasicLedControllerClient _basicLed;
        /// <summary>
        /// Cleared while code sets IdleSlider, so IdleSlider_ValueChanged does not send a value
        /// that was just loaded back to the service.
        /// </summary>
        private bool _isUICall = true;
        /// <summary>
        /// Becomes true on the first non-null DataContext. Nothing in this class clears it, and the
        /// idle timer acts only after it is set.
        /// </summary>
        private bool dataContextSet;
        /// <summary>
        /// Last settings fetched in basic mode and last settings fetched otherwise.
        /// DataContextChanged copies them into a newly assigned view model.
        /// </summary>
        private BasicLedPowerSettings ledGetter;
        private LedPowerSettings advanceLedGetter;
        /// <summary>
        /// True while the slider thumb is dragged. During a drag, ValueChanged sends nothing and
        /// the single write happens in IdleSlider_DragCompleted.
        /// </summary>
        private bool dragStarted = false;
        private LedPowerStateClient _ledPowerStateClient;

        /// <summary>
        /// Creates the service clients once per control and takes the shared profile and navigation
        /// stores. The language dictionary is merged here, before any resource lookups made later
        /// by UpdateTooltip.
        /// </summary>
        public LightingControl()
        {
            InitializeComponent();
            dataContextSet = false;
            _basicLedClient = new BasicLedPowerSettingsClient();
            _basicLed = new BasicLedControllerClient();
            _advancePowerSettingsClient = new LedPowerSettingsClient();
            _ledPowerStateClient = new LedPowerStateClient();
            _profileStore = ProfileStore.GetInstance;
            _navigationStore = NavigationStore.GetInstance;
            this.DataContextChanged += LightingControl_DataContextChanged;
            this.Loaded += LightingControl_Loaded;
            this.Unloaded += LightingControl_Unloaded;
            SetLanguageDictionary();
        }

        /// <summary>
        /// Stops watching idle time and the display while the control is not shown.
        /// </summary>
        private void LightingControl_Unloaded(object sender, RoutedEventArgs e)
        {
            dispatcherTimer?.Stop();
            PowerManager.IsMonitorOnChanged -= MonitorOnChanged;
        }

        /// <summary>
        /// Starts polling idle time every second and watching the display while the control is
        /// shown.
        /// </summary>
        private void LightingControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The timer is created once and restarted on each Loaded, so a control that is
            // unloaded and loaded again keeps a single Tick subscription.
            if (dispatcherTimer == null)
            {
                dispatcherTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
                dispatcherTimer.Tick += dispatcherTimer_Tick;
            }
            dispatcherTimer.Start();
            // Removing before adding keeps the handler from being attached twice when Loaded fires
            // more than once.
            PowerManager.IsMonitorOnChanged -= MonitorOnChanged;
            PowerManager.IsMonitorOnChanged += MonitorOnChanged;
        }
        
        /// <summary>
        /// Must run after DataContext holds a DeviceLightingViewModel, because the cast and event
        /// access fail otherwise. The subscription is removed and then re-added, so repeated calls
        /// still leave a single handler.
        /// </summary>
        public void OnLoad()
        {
            GetSetProfile = _profileStore.SelectedProfile;
            ((DeviceLightingViewModel)this.DataContext).PropertyChanged -= PropertyChanged;
            ((DeviceLightingViewModel)this.DataContext).PropertyChanged += PropertyChanged;
        }

        /// <summary>
        /// Reloads the device's settings whenever the view model replaces its LightingModel. The
        /// handler does not wait for the load: Invoke returns once the async lambda reaches its
        /// first await.
        /// </summary>
        private void PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "LightingModel")
            {
                this.Dispatcher.Invoke(async () =>
                {
                    GetSetProfile = _profileStore.SelectedProfile;
                    await SetAndLoadDevice(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice);
                }
                );
            }
        }

        #region DllImport
        /// <summary>
        /// Win32 call that reports the tick count of the last keyboard or mouse input. The timer
        /// uses it to measure idle time.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetLastInputInfo(ref tagLASTINPUTINFO plii);

        /// <summary>
        /// Layout passed to GetLastInputInfo. cbSize must hold the struct size before the call, and
        /// dwTime receives the last input time in milliseconds on the same clock as
        /// Environment.TickCount.
        /// </summary>
        public struct tagLASTINPUTINFO
        {
            public uint cbSize;
            public Int32 dwTime;
        }
        #endregion

        /// <summary>
        /// Refreshes a newly assigned view model from the settings fetched last. Basic mode copies
        /// IdleStateValue unchanged as minutes. The other mode divides seconds by 60, so 300
        /// becomes 5. Nothing is copied before the first fetch.
        /// </summary>
        private void LightingControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                dataContextSet = true;
            }
            if (this.DataContext == null) return;
            if (((DeviceLightingViewModel)this.DataContext).LightingModel == null) return;
            if (ApplicationSetting.GetApplicationSettingInstance().IsBasicMode)
            {
                if (ledGetter != null)
                {
                    ((DeviceLightingViewModel)this.DataContext).LightingModel.IsSwitchOffLightingWhenDisplayOff = System.Convert.ToBoolean(ledGetter.DisplayState);
                    ((DeviceLightingViewModel)this.DataContext).LightingModel.IsSwitchOffLightWhenIdle = System.Convert.ToBoolean(ledGetter.IdleState);
                    ((DeviceLightingViewModel)this.DataContext).LightingModel.SwitchOffMin = Convert.ToInt32(ledGetter.IdleStateValue);
                }
            }
            else
            {
                if (advanceLedGetter != null)
                {
                    ((DeviceLightingViewModel)this.DataContext).LightingModel.IsSwitchOffLightingWhenDisplayOff = System.Convert.ToBoolean(advanceLedGetter.DisplayState);
                    ((DeviceLightingViewModel)this.DataContext).LightingModel.IsSwitchOffLightWhenIdle = System.Convert.ToBoolean(advanceLedGetter.IdleState);
                    ((DeviceLightingViewModel)this.DataContext).LightingModel.SwitchOffMin = Convert.ToInt32(advanceLedGetter.IdleStateValue) / 60;
                    // The service holds seconds, the slider minutes; with _isUICall cleared the
                    // loaded value is not sent back.
                    _isUICall = false;
                    IdleSlider.Value = Convert.ToInt32(advanceLedGetter.IdleStateValue) / 60;
                    _isUICall = true;
                    previousValue = IdleSlider.Value;
                }
            }
        }

        /// <summary>
        /// Reacts to the display turning on or off. Turning on always marks lighting as on, and
        /// outside basic mode it sends State 1. Turning off acts only when the display checkbox is
        /// checked, sending State 0 outside basic mode. In basic mode only isLightingOff changes.
        /// </summary>
        void MonitorOnChanged(object sender, EventArgs e)
        {
            try
            {
                if (objDevice == null) return;
                if (PowerManager.IsMonitorOn)
                {
                    RzLogger.FunctionExecutionTimeLog("RequestToBackend, " + objDevice.Name + ", Lighting, MonitorOnChanged, IsMonitorOn=True");
                    RzLogger.WriteLogs("RequestToBackend, " + objDevice.Name + ", Lighting, MonitorOnChanged, IsMonitorOn=True");

                    if (!ApplicationSetting.GetApplicationSettingInstance().IsBasicMode)
                    {
                        LedPowerState ledPowerState = new LedPowerState();
                        ledPowerState.Device = UtilityFunctions.ConvertDevice(objDevice);
                        ledPowerState.State = 1;
                        _ledPowerStateClient.Set(ledPowerState);
                    }
                    isLightingOff = false;
                }
                else if (DisplayCheckBox.IsChecked.Value)
                {
                    RzLogger.FunctionExecutionTimeLog("RequestToBackend, " + objDevice.Name + ", Lighting, MonitorOnChanged, IsMonitorOn=False");
                    RzLogger.WriteLogs("RequestToBackend, " + objDevice.Name + ", Lighting, MonitorOnChanged, IsMonitorOn=False");

                    if (!ApplicationSetting.GetApplicationSettingInstance().IsBasicMode)
                    {
                        LedPowerState ledPowerState = new LedPowerState();
                        ledPowerState.Device = UtilityFunctions.ConvertDevice(objDevice);
                        ledPowerState.State = 0;
                        _ledPowerStateClient.Set(ledPowerState);
                    }
                    isLightingOff = true;
                }
            }
            catch (Exception Ex)
            {
                RzLogger.WriteLogs("Device Name: " + objDevice.Name + Environment.NewLine
                                                                                  + "Exception: " + Environment.NewLine + Ex.ToString());
            }
        }

        /// <summary>
        /// Runs every second while the control is loaded and switches lighting by idle time when
        /// idle switch-off is enabled. For example, with SwitchOffMin 5 the threshold is 300
        /// seconds. An idle time of 300500 ms gives 300.5, which is above 300, so lighting goes off
        /// once. After new input the idle time drops below 300 and lighting comes back on. Exactly
        /// 300 seconds changes nothing.
        /// </summary>
        void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                tagLASTINPUTINFO lastInputInfo = new tagLASTINPUTINFO();
                // GetLastInputInfo fails unless cbSize matches the structure size.
                lastInputInfo.cbSize = (uint)Marshal.SizeOf(lastInputInfo);
                lastInputInfo.dwTime = 0;

                if (this.DataContext == null || objDevice == null) return;
                if (GetLastInputInfo(ref lastInputInfo) && dataContextSet)
                {
                    // Decimal keeps the fraction when dividing by 1000 below, so a value just past
                    // the threshold still counts as past it.
                    decimal idleMilliseconds = Environment.TickCount - lastInputInfo.dwTime;
                    if (((DeviceLightingViewModel)this.DataContext).LightingModel.IsSwitchOffLightWhenIdle)
                    {
                        // The isLightingOff check makes each transition send one request, not one
                        // request per tick.
                        if ((idleMilliseconds / 1000) > (((DeviceLightingViewModel)this.DataContext).LightingModel.SwitchOffMin * 60) && isLightingOff == false)
                        {
                            RzLogger.WriteLogs("RequestToBackend, " + objDevice.Name + ", Lighting, dispatcherTimer_Tick, isLightingOff=False");
                            RzLogger.FunctionExecutionTimeLog("RequestToBackend, " + objDevice.Name + ", Lighting, dispatcherTimer_Tick, isLightingOff=False");

                            if (!ApplicationSetting.GetApplicationSettingInstance().IsBasicMode)
                            {
                                LedPowerState ledPowerState = new LedPowerState();
                                ledPowerState.Device = UtilityFunctions.ConvertDevice(objDevice);
                                ledPowerState.State = 0;
                                _ledPowerStateClient.Set(ledPowerState);
                            }
                            isLightingOff = true;
                        }
                        else if ((idleMilliseconds / 1000) < (((DeviceLightingViewModel)this.DataContext).LightingModel.SwitchOffMin * 60) && isLightingOff == true)
                        {
                            RzLogger.WriteLogs("RequestToBackend, " + objDevice.Name + ", Lighting, dispatcherTimer_Tick, isLightingOff=True");
                            RzLogger.FunctionExecutionTimeLog("RequestToBackend, " + objDevice.Name + ", Lighting, dispatcherTimer_Tick, isLightingOff=True");

                            if (!ApplicationSetting.GetApplicationSettingInstance().IsBasicMode)
                            {
                                LedPowerState ledPowerState = new LedPowerState();
                                ledPowerState.Device = UtilityFunctions.ConvertDevice(objDevice);
                                ledPowerState.State = 1;
                                _ledPowerStateClient.Set(ledPowerState);
                            }
                            isLightingOff = false;
                        }
                    }
                }
            }
            catch (Exception Ex)
            {
                RzLogger.WriteLogs("Device Name: " + objDevice.Name + Environment.NewLine
                                                                                 + "Exception: " + Environment.NewLine + Ex.ToString());
            }
        }

        /// <summary>
        /// Loads the stored settings for objDevice and shows them. Basic mode fetches synchronously
        /// and only stores the result, so it reaches the view model the next time
        /// DataContextChanged runs. The other mode awaits the fetch, then fills the view model and
        /// controls on the dispatcher. Failures are logged rather than thrown to the caller.
        /// </summary>
        public async System.Threading.Tasks.Task SetAndLoadDevice(DeviceInfo objDevice)
        {
            try
            {
                // Set before anything else, so the timer, display handler and UpdateTooltip use
                // the new device even if the fetch fails.
                this.objDevice = objDevice;
                this.Dispatcher.Invoke(() =>
                {
                    isIdleEnabled.Visibility = System.Windows.Visibility.Collapsed;
                    IdleSlider.Visibility = System.Windows.Visibility.Collapsed;
                    UpdateTooltip();
                });

                if (ApplicationSetting.GetApplicationSettingInstance().IsBasicMode)
                {
                    ledGetter = _basicLedClient.GetByDeviceHandle(objDevice.Handle);
                }
                else
                {
                    // Start and Stop bracket the awaited fetch for navigation; Stop runs in the
                    // finally, so a fetch that throws still ends the busy state.
                    _navigationStore.Start(RequestType.DeviceAssignAction);
                    try
                    {
                        advanceLedGetter = await _advancePowerSettingsClient.GetByDeviceHandle(objDevice.Handle);

                        this.Dispatcher.Invoke(() =>
                        {
                            // If the view model is not ready, the fetched settings stay in
                            // advanceLedGetter, and DataContextChanged applies them once a view
                            // model arrives.
                            if (this.DataContext == null) return;
                            if (((DeviceLightingViewModel)this.DataContext).LightingModel == null) return;

                            ((DeviceLightingViewModel)this.DataContext).LightingModel.IsSwitchOffLightingWhenDisplayOff = System.Convert.ToBoolean(advanceLedGetter.DisplayState);
                            ((DeviceLightingViewModel)this.DataContext).LightingModel.IsSwitchOffLightWhenIdle = System.Convert.ToBoolean(advanceLedGetter.IdleState);
                            ((DeviceLightingViewModel)this.DataContext).LightingModel.SwitchOffMin = Convert.ToInt32(advanceLedGetter.IdleStateValue) / 60;
                            _isUICall = false;
                            // IdleSlider is set here from the raw IdleStateValue, and
                            // UpdateControlsFromSettings then sets it again to that value divided by 60.
                            // For example, 300 becomes 5.
                            IdleSlider.Value = Convert.ToInt32(advanceLedGetter.IdleStateValue);
                            UpdateControlsFromSettings();
                            _isUICall = true;
                        });
                    }
                    finally
                    {
                        _navigationStore.Stop(RequestType.DeviceAssignAction);
                    }
                }
            }
            catch (Exception Ex)
            {
                RzLogger.WriteLogs("Device Name: " + objDevice.Name + Environment.NewLine
                                                                                 + "Exception: " + Environment.NewLine + Ex.ToString());
            }
        }

        /// <summary>
        /// Copies the fetched advanced settings into the checkboxes and slider. Setting IsChecked
        /// from code does not raise Click, so only the slider needs the _isUICall guard, which the
        /// caller provides.
        /// </summary>
        private void UpdateControlsFromSettings()
        {
            if (advanceLedGetter != null)
            {
                DisplayCheckBox.IsChecked = System.Convert.ToBoolean(advanceLedGetter.DisplayState);
                isIdleEnabled.IsChecked = System.Convert.ToBoolean(advanceLedGetter.IdleState);
                IdleSlider.Value = Convert.ToInt32(advanceLedGetter.IdleStateValue) / 60;
            }
        }

        private void UpdateTooltip()
        {
            // One product ID gets its own tooltip. SetResourceReference resolves the key
            // dynamically, so the text follows the merged language dictionary.
            if (objDevice.Product_ID == 3893)
            {
                HelpBtn.SetResourceReference(System.Windows.Controls.Control.ToolTipProperty, "SwitchOffTooltipLucy");
            }
            else
            {
                HelpBtn.SetResourceReference(System.Windows.Controls.Control.ToolTipProperty, "tooltipmouseswitchofflightCBox");
            }
        }

        /// <summary>
        /// Writes the full setting when the display checkbox is clicked. Only DisplayState depends
        /// on the click; idle state and minutes come from the other controls. Basic mode sends the
        /// slider minutes unchanged, and the other mode sends seconds.
        /// </summary>
        private void DisplayCheckBox_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BasicLedPowerSettings basicLedPowerSettings = new BasicLedPowerSettings();
                basicLedPowerSettings.Device = objDevice;

                if ((sender as CheckBox).IsChecked.Value)
                {
                    basicLedPowerSettings.IdleState = (uint)(isIdleEnabled.IsChecked.Value ? 1 : 0);
                    basicLedPowerSettings.IdleStateValue = (uint)IdleSlider.Value;
                    basicLedPowerSettings.DisplayState = 1;

                    RzLogger.FunctionExecutionTimeLog("RequestToBackend, " + objDevice.Name + ", Lighting, CheckBox_Click, IsChecked=True");
                    if (ApplicationSetting.GetApplicationSettingInstance().IsBasicMode)
                        _basicLedClient.Set(basicLedPowerSettings);
                    else
                    {
                        LedPowerSettings advancedPowerSettings = new LedPowerSettings();
                        advancedPowerSettings.Device = UtilityFunctions.ConvertDevice(objDevice);
                        advancedPowerSettings.IdleState = (uint)(isIdleEnabled.IsChecked.Value ? 1 : 0);
                        // The cast to uint runs before the multiply, so a slider value of 5.7
                        // becomes 5 and then 300 seconds.
                        advancedPowerSettings.IdleStateValue = (uint)IdleSlider.Value * 60;
                        advancedPowerSettings.DisplayState = 1;
                        advancedPowerSettings.Profile = GetSetProfile;
                        _advancePowerSettingsClient.Set(advancedPowerSettings);
                    }
                }
                else
                {
                    basicLedPowerSettings.IdleState = (uint)(isIdleEnabled.IsChecked.Value ? 1 : 0);
                    basicLedPowerSettings.IdleStateValue = (uint)IdleSlider.Value;
                    basicLedPowerSettings.DisplayState = 0;

                    RzLogger.FunctionExecutionTimeLog("RequestToBackend, " + objDevice.Name + ", Lighting, CheckBox_Click, IsChecked=False");
                    if (ApplicationSetting.GetApplicationSettingInstance().IsBasicMode)
                        _basicLedClient.Set(basicLedPowerSettings);
                    else
                    {
                        LedPowerSettings advancedPowerSettings = new LedPowerSettings();
                        advancedPowerSettings.Device = UtilityFunctions.ConvertDevice(objDevice);
                        advancedPowerSettings.IdleState = (uint)(isIdleEnabled.IsChecked.Value ? 1 : 0);
                        advancedPowerSettings.IdleStateValue = (uint)IdleSlider.Value * 60;
                        advancedPowerSettings.DisplayState = 0;
                        advancedPowerSettings.Profile = GetSetProfile;
                        _advancePowerSettingsClient.Set(advancedPowerSettings);
                    }
                }
            }
            catch (Exception Ex)
            {
                RzLogger.WriteLogs("Device Name: " + objDevice.Name + Environment.NewLine
                                                                                 + "Exception: " + Environment.NewLine + Ex.ToString());
            }
        }

        /// <summary>
        /// Writes the full setting when the idle checkbox is clicked. IdleState follows the click,
        /// and the display state is read from DisplayCheckBox. Minutes are sent as they are in
        /// basic mode and multiplied by 60 otherwise, so 10 becomes 600.
        /// </summary>
        private void isIdleEnabled_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BasicLedPowerSettings basicLedPowerSettings = new BasicLedPowerSettings();
                basicLedPowerSettings.Device = objDevice;

                if ((sender as CheckBox).IsChecked.Value)
                {
                    basicLedPowerSettings.IdleState = 1;
                    basicLedPowerSettings.IdleStateValue = (uint)IdleSlider.Value;
                    basicLedPowerSettings.DisplayState = (uint)(DisplayCheckBox.IsChecked.Value ? 1 : 0);

                    RzLogger.FunctionExecutionTimeLog("RequestToBackend, " + objDevice.Name + ", Lighting, isIdleEnabled_Click, IsChecked=True");
                    if (ApplicationSetting.GetApplicationSettingInstance().IsBasicMode)
                        _basicLedClient.Set(basicLedPowerSettings);
                    else
                    {
                        LedPowerSettings advancedPowerSettings = new LedPowerSettings();
                        advancedPowerSettings.Device = objDevice;
                        advancedPowerSettings.IdleState = 1;
                        advancedPowerSettings.IdleStateValue = (uint)IdleSlider.Value * 60;
                        advancedPowerSettings.DisplayState = (uint)(DisplayCheckBox.IsChecked.Value ? 1 : 0);
                        advancedPowerSettings.Profile = GetSetProfile;
                        _advancePowerSettingsClient.Set(advancedPowerSettings);
                    }
                }
                else
                {
                    basicLedPowerSettings.IdleState = 0;
                    basicLedPowerSettings.IdleStateValue = (uint)IdleSlider.Value;
                    basicLedPowerSettings.DisplayState = (uint)(DisplayCheckBox.IsChecked.Value ? 1 : 0);

                    RzLogger.FunctionExecutionTimeLog("RequestToBackend, " + objDevice.Name + ", Lighting, isIdleEnabled_Click, IsChecked=False");
                    if (ApplicationSetting.GetApplicationSettingInstance().IsBasicMode)
                        _basicLedClient.Set(basicLedPowerSettings);
                    else
                    {
                        LedPowerSettings advancedPowerSettings = new LedPowerSettings();
                        advancedPowerSettings.Device = objDevice;
                        advancedPowerSettings.IdleState = 0;
                        advancedPowerSettings.IdleStateValue = (uint)IdleSlider.Value * 60;
                        advancedPowerSettings.DisplayState = (uint)(DisplayCheckBox.IsChecked.Value ? 1 : 0);
                        advancedPowerSettings.Profile = GetSetProfile;
                        _advancePowerSettingsClient.Set(advancedPowerSettings);
                    }
                }
            }
            catch (Exception Ex)
            {
                RzLogger.WriteLogs("Device Name: " + objDevice.Name + Environment.NewLine
                                                                                 + "Exception: " + Environment.NewLine + Ex.ToString());
            }
        }

        /// <summary>
        /// Rounds the released slider value and then writes it once with idle switch-off on.
        /// Rounding runs while dragStarted is still true, so the ValueChanged raised by that
        /// assignment sends nothing. If the write throws, dragStarted stays true and ValueChanged
        /// keeps skipping until a later drag completes.
        /// </summary>
        private void IdleSlider_DragCompleted(object sender, System.Windows.Controls.Primitives.DragCompletedEventArgs e)
        {
            try
            {
                ((System.Windows.Controls.Slider)sender).Value = CalculateAccelerationValue(((System.Windows.Controls.Slider)sender).Value);
                RzLogger.FunctionExecutionTimeLog("RequestToBackend, " + objDevice.Name + ", Lighting, IdleSlider_DragCompleted");
                if (ApplicationSetting.GetApplicationSettingInstance().IsBasicMode)
                {
                    BasicLedPowerSettings basicLedPowerSettings = new BasicLedPowerSettings();
                    basicLedPowerSettings.Device = objDevice;
                    basicLedPowerSettings.IdleState = 1;
                    basicLedPowerSettings.IdleStateValue = (uint)IdleSlider.Value;
                    basicLedPowerSettings.DisplayState = (uint)(DisplayCheckBox.IsChecked.Value ? 1 : 0);

                    _basicLedClient.Set(basicLedPowerSettings);
                }
                else
                {
                    LedPowerSettings advancedPowerSettings = new LedPowerSettings();
                    advancedPowerSettings.Device = objDevice;
                    advancedPowerSettings.IdleState = 1;
                    advancedPowerSettings.IdleStateValue = (uint)IdleSlider.Value * 60;
                    advancedPowerSettings.DisplayState = (uint)(DisplayCheckBox.IsChecked.Value ? 1 : 0);
                    advancedPowerSettings.Profile = GetSetProfile;
                    _advancePowerSettingsClient.Set(advancedPowerSettings);
                }
                dragStarted = false;
            }
            catch (Exception Ex)
            {
                RzLogger.WriteLogs("Device Name: " + objDevice.Name + Environment.NewLine
                                                                                 + "Exception: " + Environment.NewLine + Ex.ToString());
            }
        }

        /// <summary>
        /// Marks a drag in progress so the intermediate values raised while dragging are not sent.
        /// </summary>
        private void Slider_DragStarted(object sender, System.Windows.Controls.Primitives.DragStartedEventArgs e)
        {
            dragStarted = true;
        }

        /// <summary>
        /// Sends value changes that are not part of a drag and not set by code, such as mouse wheel
        /// steps. The value is rounded first. Basic mode always sends IdleState 1, while the other
        /// mode sends the idle checkbox state and the value in seconds.
        /// </summary>
        private void IdleSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (dragStarted != true && _isUICall)
            {
                if (_basicLedClient != null && _advancePowerSettingsClient != null)
                {
                    try
                    {
                        RzLogger.FunctionExecutionTimeLog("RequestToBackend, " + objDevice.Name + ", Lighting, IdleSlider_ValueChanged");

                        ((System.Windows.Controls.Slider)sender).Value = CalculateAccelerationValue(((System.Windows.Controls.Slider)sender).Value);

                        if (ApplicationSetting.GetApplicationSettingInstance().IsBasicMode)
                        {
                            BasicLedPowerSettings basicLedPowerSettings = new BasicLedPowerSettings();
                            basicLedPowerSettings.Device = objDevice;
                            basicLedPowerSettings.IdleState = 1;
                            basicLedPowerSettings.IdleStateValue = (uint)IdleSlider.Value;
                            basicLedPowerSettings.DisplayState = (uint)(DisplayCheckBox.IsChecked.Value ? 1 : 0);
                            _basicLedClient.Set(basicLedPowerSettings);
                        }
                        else
                        {
                            LedPowerSettings advancedPowerSettings = new LedPowerSettings();
                            advancedPowerSettings.Device = objDevice;
                            advancedPowerSettings.IdleState = (uint)(isIdleEnabled.IsChecked.Value ? 1 : 0);
                            advancedPowerSettings.IdleStateValue = (uint)IdleSlider.Value * 60;
                            advancedPowerSettings.DisplayState = (uint)(DisplayCheckBox.IsChecked.Value ? 1 : 0);
                            advancedPowerSettings.Profile = GetSetProfile;
                            _advancePowerSettingsClient.Set(advancedPowerSettings);
                        }
                    }
                    catch (Exception Ex)
                    {
                        RzLogger.WriteLogs("Device Name: " + objDevice.Name + Environment.NewLine
                                                                                 + "Exception: " + Environment.NewLine + Ex.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Wheel steps change Value, so they reach the service through IdleSlider_ValueChanged
        /// unless a drag is in progress.
        /// </summary>
        private void IdleSlider_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            // Marking the wheel event handled keeps the slider's default wheel step from also
            // applying. The division is an integer one, so one standard notch moves the value by 1
            // and smaller deltas move it by 0.
            e.Handled = true;
            ((Slider)sender).Value = ((Slider)sender).Value + e.Delta / System.Windows.Input.Mouse.MouseWheelDeltaForOneLine;
        }

        /// <summary>
        /// Merges the string dictionary for the current culture into this control's resources. It
        /// is skipped when no culture is set, and any failure to load it is ignored without
        /// logging.
        /// </summary>
        private void SetLanguageDictionary()
        {
            try
            {
                string currentCulture = ApplicationSetting.GetApplicationSettingInstance().CurrentCulture;
                if (!string.IsNullOrEmpty(currentCulture))
                {
                    string baseUri = "pack://application:,,,/Ixtelin.Synapse3.CommonResources;component/Strings/StringResources." + currentCulture + ".xaml";
                    ResourceDictionary languageResourceDictionary = new ResourceDictionary();
                    languageResourceDictionary.Source = new Uri(baseUri, UriKind.Absolute);
                    this.Resources.MergedDictionaries.Add(languageResourceDictionary);
                }
            }
            catch (Exception)
            { }
        }

        private void HelpBtn_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Rounds in the direction the slider moved, judged against previousValue. With
        /// previousValue 5, the value 4.3 becomes 4 and the value 5.2 becomes 6. A value equal to
        /// previousValue takes Ceiling, so 5 stays 5. The result becomes the new previousValue.
        /// </summary>
        private double CalculateAccelerationValue(double value)
        {
            double calculatedValue = 0;
            if(previousValue > value)
            {
                calculatedValue = Math.Floor(value);
            }
            else
            {
                calculatedValue = Math.Ceiling(value);
            }
            previousValue = calculatedValue;
            return calculatedValue;
        }
    }

    /// <summary>
    /// Multi-binding converter that returns the logical AND of the first two values when both are
    /// booleans. With fewer than two values, or a non-boolean among the first two, it returns the
    /// input array itself. Extra values are ignored.
    /// </summary>
    public class AndMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Length < 2)
                return values;

            if ((values[0] is bool) && (values[1] is bool))
            {
                return ((bool)values[0]) && ((bool)values[1]);
            }

            return values;
        }

        /// <summary>
        /// Conversion back is not supported, so bindings using this converter must not write back
        /// to their sources.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
