using System.Windows.Controls;

namespace GarraRio.Wpf.VelbebexAi;

/// <summary>
/// Interaction logic for VelbebexAiView.xaml
/// </summary>
internal sealed partial class VelbebexAiView : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="VelbebexAiView"/> class.
    /// </summary>
    public VelbebexAiView()
    {
        // Must run before any code uses elements defined in the XAML.
        InitializeComponent();
    }
}
