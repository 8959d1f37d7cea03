/*
 * Code-behind for a WPF user control whose layout comes entirely from its markup.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Actions.ActionCallbacks.Options.ExportDecoder;

/// <summary>
/// Interaction logic for ExportDecoderCallbackLocationView.xaml
/// </summary>
internal sealed partial class ExportDecoderCallbackLocationView : UserControl
{
    /// <summary>
    /// InitializeComponent comes from the generated half of this partial class and builds the
    /// markup's element tree.
    /// </summary>
    public ExportDecoderCallbackLocationView() 
        => InitializeComponent();
}
