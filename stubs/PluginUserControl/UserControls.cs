// Stand-in for the PluginUserControl control library: the template and code-split panes of
// ConfigWindow.xaml, as plain UserControls with the language that ConfigWindow sets.
using System.Windows.Controls;
using IPluginProtocol;

namespace PluginUserControl.UserControls
{
    public class TemplateExControl : UserControl
    {
        public LanguageTypeEnum LanguageEx { get; set; }
    }

    public class CodeCfgControl : UserControl
    {
        public LanguageTypeEnum LanguageEx { get; set; }
    }
}
