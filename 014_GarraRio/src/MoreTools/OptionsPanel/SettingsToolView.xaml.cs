using System.CodeDom.Compiler;
using System.Windows.Controls;
using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

internal sealed partial class SettingsToolView : UserControl
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="SettingsToolView" /> class.
    /// </summary>
    public SettingsToolView() => InitializeComponent();
}
