using System.Windows.Controls;

namespace GarraRio.Wpf.ProgressBars;

/// <summary>
/// Interaction logic for ProgressBarsView.xaml
/// </summary>
internal sealed partial class ProgressBarsView : UserControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ProgressBarsView"/> class.
    /// </summary>
    public ProgressBarsView()
    {
        // Loads the XAML and sets named elements; code touching them must follow.
        InitializeComponent();
    }
}
