/*
 * Code-behind for a user control that only loads its XAML-defined content.
 */
using Velbebex.MVVM.Commands;
using Velbebex.ViewModels.WaveformNavigator;
using System.Windows.Controls;

namespace GarraRio.Wpf.Viewports;

internal sealed partial class MaskToggleItemView : UserControl
{
    public MaskToggleItemView() => InitializeComponent();
}
