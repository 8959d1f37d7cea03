using System.CodeDom.Compiler;
using System.Windows.Controls;
using GarraRio.Wpf.Controls.Buttons;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

/// <summary>
///     Interaction logic for VehicleDetailsToolView
/// </summary>
internal sealed partial class VehicleDetailsToolView : UserControl
{
    /// <summary>
    ///     Initializes a new instance of the <see cref="VehicleDetailsToolView" />
    ///     class.
    /// </summary>
    public VehicleDetailsToolView() => InitializeComponent();
}
