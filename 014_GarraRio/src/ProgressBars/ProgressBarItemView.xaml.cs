using GarraRio.Wpf.Helpers;

namespace GarraRio.Wpf.ProgressBars;

/// <summary>
/// Interaction logic for ProgressBarItemView.xaml
/// </summary>
internal sealed partial class ProgressBarItemView : ProgressBarControl
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ProgressBarItemView"/> class.
    /// </summary>
    public ProgressBarItemView()
    {
        // Loads the XAML after the ProgressBarControl base constructor has already run.
        InitializeComponent();
    }
}
