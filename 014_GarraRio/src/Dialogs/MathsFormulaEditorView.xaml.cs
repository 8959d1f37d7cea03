/*
 * Code-behind for a user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Dialogs;

internal sealed partial class MathsFormulaEditorView : UserControl
{
    public MathsFormulaEditorView() => this.InitializeComponent();
}
