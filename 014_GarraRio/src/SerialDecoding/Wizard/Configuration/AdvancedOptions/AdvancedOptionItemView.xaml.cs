using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions;

/// <summary>
/// Container control for an advanced protocol option, displayed within another container control.
/// </summary>
internal sealed partial class AdvancedOptionItemView : UserControl
{
    /// <inheritdoc />
    public AdvancedOptionItemView()
    {
        // Loads the markup from the matching .xaml file. Named elements stay null until this runs,
        // so constructor code must follow it.
        InitializeComponent();
    }
}
