/*
 * Code-behind for a user control; its constructor only loads the markup-defined layout.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.WaveformNavigator;

#pragma warning disable S100 // Class name should not use object suffix
internal partial class ThumbnailSizeView : UserControl
{
    public ThumbnailSizeView()
    {
        InitializeComponent();
    }
}
