/*
 * Code-behind for a WPF user control whose content and bindings live in its markup.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionCallbacks.Options.RunExternal;

/// <summary>
/// Interaction logic for RunExternalCallbackArgumentsView.xaml
/// </summary>
internal sealed partial class RunExternalCallbackArgumentsView : UserControl
{
    /// <summary>
    /// The constructor only runs the generated InitializeComponent, which parses the markup into
    /// child elements.
    /// </summary>
    public RunExternalCallbackArgumentsView() 
        => InitializeComponent();
}
