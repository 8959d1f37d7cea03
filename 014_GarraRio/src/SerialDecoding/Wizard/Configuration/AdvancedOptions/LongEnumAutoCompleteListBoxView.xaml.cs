/*
 * Unlike the AdvancedOptionViewBase views, this control derives directly from UserControl, and its
 * constructor only loads its XAML.
 */
using System.Windows.Controls;
using GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions;

/// <summary>
/// Interaction logic for LongEnumAutoCompleteListBoxView.xaml.
/// </summary>
internal sealed partial class LongEnumAutoCompleteListBoxView : UserControl
{
    /// <inheritdoc />
    public LongEnumAutoCompleteListBoxView()
    {
        // Creates the child elements described in the XAML and hooks up its named elements.
        InitializeComponent();
    }
}
