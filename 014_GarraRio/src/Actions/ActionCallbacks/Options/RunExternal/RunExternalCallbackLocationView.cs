/*
 * Code-behind for a WPF user control that has no behavior of its own.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionCallbacks.Options.RunExternal;

/// <summary>
/// Interaction logic for RunExternalCallbackLocationView.xaml
/// </summary>
internal sealed partial class RunExternalCallbackLocationView : UserControl
{
    /// <summary>
    /// All layout comes from the generated InitializeComponent, so changes to the view belong in
    /// the markup.
    /// </summary>
    public RunExternalCallbackLocationView() 
        => InitializeComponent();
}
