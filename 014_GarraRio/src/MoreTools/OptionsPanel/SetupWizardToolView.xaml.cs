using System.CodeDom.Compiler;
using System.Windows.Controls;
using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

/// <summary>
///     Interaction logic for SetupWizardToolView
/// </summary>
internal sealed partial class SetupWizardToolView : UserControl
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="SetupWizardToolView" />
    ///     class.
    /// </summary>
    public SetupWizardToolView() => InitializeComponent();
}
