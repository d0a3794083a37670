// Stand-in for the host program's tab menu control (its DataContext is a TabMenuVM); it draws
// nothing.
using System.Windows.Controls;

namespace DynamicTabMenuControl
{
    public class TabMenu : Control
    {
    }
}
