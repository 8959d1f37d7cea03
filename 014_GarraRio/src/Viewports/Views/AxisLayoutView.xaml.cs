namespace GarraRio.Wpf.Viewports.Views;

using System.Windows.Controls;

/// <summary>
/// Interaction logic for AxisLayoutView.xaml.
/// </summary>
internal sealed partial class AxisLayoutView : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AxisLayoutView"/> class.
    /// </summary>
    public AxisLayoutView()
    {
        // Loads the XAML content; named elements are null until this has run.
        this.InitializeComponent();
    }
}
