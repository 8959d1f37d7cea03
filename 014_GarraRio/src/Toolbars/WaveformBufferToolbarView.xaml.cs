/*
 * Code-behind that opens the waveform buffer panel when the toolbar gets a complete left click. A
 * press starts a pending click, the release executes ShowPanel only if that click is still
 * pending, and leaving the view cancels it. The view model comes from the data context and is
 * replaced whenever the data context changes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.ViewModels.Toolbars;

namespace GarraRio.Wpf.Toolbars;

internal sealed partial class WaveformBufferToolbarView
{
    private WaveformBufferToolbarViewModel _viewModel;
    
    private bool _isFlyOutOpen;
    
    public WaveformBufferToolbarView()
    {
        InitializeComponent();
        
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object             sender,
                                      DependencyPropertyChangedEventArgs e)
    {
        // Holds null when the data context is not a WaveformBufferToolbarViewModel.
        _viewModel = e.NewValue as WaveformBufferToolbarViewModel;
    }
    
    private void WaveformBufferToolbarView_OnPreviewMouseLeftButtonUp(object               sender,
                                                                      MouseButtonEventArgs e)
    {
        // A release with no matching press inside the view, such as one dragged in from outside,
        // is ignored.
        if (!_isFlyOutOpen) { return; }
        
        _viewModel.ShowPanel.Execute(null);
        
        // Handling the tunnelling event stops the release from also acting on child controls.
        e.Handled = true;
        
        // Clearing the flag means another release without a new press does nothing.
        _isFlyOutOpen = false;
    }

    private void WaveformBufferToolbarView_OnPreviewMouseLeftButtonDown(object              sender, 
                                                                        MouseButtonEventArgs e)
    {
        _isFlyOutOpen = true;
    }

    private void WaveformBufferToolbarView_OnMouseLeave(object         sender, 
                                                        MouseEventArgs e)
    {
        // Moving the pointer out of the view drops the pending click.
        _isFlyOutOpen = false;
    }
}
