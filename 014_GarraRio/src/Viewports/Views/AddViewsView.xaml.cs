namespace GarraRio.Wpf.Viewports.Views;

using System.Windows.Controls;

/// <summary>
/// Interaction logic for AddViewsView.xaml.
/// </summary>
internal sealed partial class AddViewsView : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="AddViewsView"/> class.
    /// </summary>
    public AddViewsView()
    {
        // Builds the visual tree from XAML; named elements exist only after this.
        this.InitializeComponent();
    }
}
