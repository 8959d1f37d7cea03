using System.CodeDom.Compiler;
using System.Windows.Controls;
using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

/// <summary>
///     Interaction logic for SerialDecodingToolView
/// </summary>
internal sealed partial class SerialDecodingToolView : UserControl
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="SerialDecodingToolView" />
    ///     class.
    /// </summary>
    public SerialDecodingToolView() => InitializeComponent();
}
