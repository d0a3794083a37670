/*
 * Loads the control's XAML, then sets the creating thread's culture and UI culture from the
 * culture name in the application settings.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Globalization;
using System.Threading;
using Ixtelin.Synapse3.Common;

namespace Ixtelin.Synapse3.ElsaControls
{
    /// <summary>
    /// Interaction logic for HardwareMonitorControl.xaml
    /// </summary>
    public partial class HardwareMonitorControl : UserControl
    {
        public HardwareMonitorControl()
        {
            InitializeComponent();
            // Affects the whole calling thread, not just this control; an unknown culture name
            // makes CultureInfo throw, so construction fails.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(ApplicationSetting.GetApplicationSettingInstance().CurrentCulture);
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(ApplicationSetting.GetApplicationSettingInstance().CurrentCulture);
        }
    }
}
