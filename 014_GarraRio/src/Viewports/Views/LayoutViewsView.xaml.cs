namespace GarraRio.Wpf.Viewports.Views;

using System.Windows.Controls;

/// <summary>
/// Interaction logic for LayoutViewsView.xaml.
/// </summary>
internal sealed partial class LayoutViewsView : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LayoutViewsView"/> class.
    /// </summary>
    public LayoutViewsView()
    {
        // Builds the visual tree from XAML; named elements exist only after this.
        this.InitializeComponent();
    }
}
