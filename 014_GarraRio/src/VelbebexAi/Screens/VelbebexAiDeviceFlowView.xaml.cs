using System.Windows.Controls;

namespace GarraRio.Wpf.VelbebexAi.Screens;

/// <summary>
/// Interaction logic for VelbebexAiDeviceFlowView.xaml
/// </summary>
internal sealed partial class VelbebexAiDeviceFlowView : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="VelbebexAiDeviceFlowView"/> class.
    /// </summary>
    public VelbebexAiDeviceFlowView()
    {
        // Builds the XAML visual tree; named elements are null until this returns.
        InitializeComponent();
    }
}
