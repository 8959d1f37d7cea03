/*
 * Code-behind for a button-derived channel view. It caches its view model from each DataContext
 * change and maps double-clicks to the view model: one handler runs the edit command, the other
 * flips the channel's Active flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Velbebex.ViewModels.MathsChannels;

namespace GarraRio.Wpf.MathsChannels;

internal sealed partial class MathLibraryChannelView : ButtonBase
{
    private MathLibraryChannelViewModel? _vm;

    public MathLibraryChannelView()
    {
        InitializeComponent();

        DataContextChanged += OnDataContextChanged;
    }

    void VirtualChannelLozenge_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        var viewModel = _vm;
        // With no view model cached yet, for example before any matching DataContext arrives, the
        // double-click does nothing.
        if (viewModel == null)
        {
            return;
        }

        viewModel.EditCommand.Execute(null);
    }

    void buttonOff_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
        _vm!.Active = !_vm.Active;
        // Marking the event handled stops routed handlers further along the route from also acting
        // on this double-click.
        e.Handled = true;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // A DataContext of another type, or null, leaves the previously cached view model in
        // place.
        if (e.NewValue is MathLibraryChannelViewModel vm)
        {
            _vm = vm;
        }
    }
}
