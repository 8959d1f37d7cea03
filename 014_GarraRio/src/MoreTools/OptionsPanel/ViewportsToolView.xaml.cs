using System.CodeDom.Compiler;
using System.Windows.Controls;
using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

/// <summary>
///     Interaction logic for ViewportsToolView
/// </summary>
internal sealed partial class ViewportsToolView : UserControl
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="ViewportsToolView" />
    ///     class.
    /// </summary>
    public ViewportsToolView() => InitializeComponent();
}
