using System.Windows.Controls;

namespace GarraRio.Wpf.Instruments;

/// <summary>
/// Interaction logic for InstrumentsSelectionItemView.xaml
/// </summary>
internal sealed partial class InstrumentsSelectionItemView : UserControl
{
#region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="InstrumentsSelectionItemView" /> class.
    /// </summary>
    public InstrumentsSelectionItemView()
    {
        // Loads the XAML markup; named elements stay null until this call returns.
        InitializeComponent();
    }

#endregion
}
