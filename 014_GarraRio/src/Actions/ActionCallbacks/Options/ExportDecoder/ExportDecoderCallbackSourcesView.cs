/*
 * Code-behind for a WPF user control; the class adds no logic beyond loading markup.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionCallbacks.Options.ExportDecoder;

/// <summary>
/// Interaction logic for ExportDecoderCallbackSourcesView.xaml
/// </summary>
internal sealed partial class ExportDecoderCallbackSourcesView : UserControl
{
    /// <summary>
    /// Without the InitializeComponent call, the control would render empty, because the markup is
    /// never loaded.
    /// </summary>
    public ExportDecoderCallbackSourcesView() 
        => InitializeComponent();
}
