/*
 * Shows a help tooltip to the right of the help button while the pointer is over it or on mouse
 * release, and hides it on leave.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace Ixtelin.Synapse3.ElsaControls
{
    /// <summary>
    /// Interaction logic for BrightnessControl.xaml
    /// </summary>
    public partial class BrightnessControl : UserControl
    {
        public BrightnessControl()
        {
            // Loads the XAML that defines helpBtn and HelpBtnTooltip, which the handlers below
            // use.
            InitializeComponent();
        }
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

        /// <summary>
        /// Repeats the enter steps on mouse release, so a release over the button also shows the
        /// tooltip.
        /// </summary>
        private void helpBtn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            HelpBtnTooltip.IsOpen = true;
            HelpBtnTooltip.PlacementTarget = helpBtn;
            HelpBtnTooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
        }
    }
}
