// Stand-in for the HIK.Toolkit.WPF.CustomControls control library: the plain WPF controls
// that ConfigWindow.xaml and ShowStatusWindow.xaml name.
using System.Windows.Controls;

namespace HIK.Toolkit.WPF.CustomControls
{
    public class TextBoxEx : TextBox
    {
    }

    public class ComboBoxEx : ComboBox
    {
    }

    public class ButtonEx : Button
    {
    }

    public class TextBlockEx : TextBlock
    {
    }
}
