/*
 * Runs the view model's ShowSerialDecoderEditor command on a header click: a preview left-button
 * press arms a flag, leaving the header disarms it, and the press handler acts only while armed.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.ViewModels.SerialDecoding;

namespace GarraRio.Wpf.SerialDecoding;

/// <summary>
///     Interaction logic for SerialDecoderGroupView.xaml.
/// </summary>
internal sealed partial class SerialDecoderGroupView
{
    /// <summary>
    /// Last data context that was a SerialDecoderGroupViewModel; other data context values leave it
    /// unchanged.
    /// </summary>
    private SerialDecoderGroupViewModel       viewModel;
    /// <summary>
    /// Cleared again on mouse leave or once the command has run, so moving off the header cancels
    /// the click.
    /// </summary>
    private bool                              isHeaderOver;

    public SerialDecoderGroupView()
    {
        InitializeComponent();
        DataContextChanged += this.OnDataContextChanged;
    }

    private void OnHeaderPress(object sender,
                               MouseButtonEventArgs e)
    {
        if (!this.isHeaderOver)
        {
            return;
        }
        this.viewModel.ShowSerialDecoderEditor.Execute(null);
        e.Handled = true;
        this.isHeaderOver = false;
    }

    private void OnHeaderPreviewMouseLeftButtonDown(object sender,
                                                    MouseButtonEventArgs e)
    {
        this.isHeaderOver = true;
    }

    private void OnHeaderMouseLeave(object sender,
                                    MouseEventArgs e)
    {
        this.isHeaderOver = false;
    }

    private void OnDataContextChanged(object sender,
                                      DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is not SerialDecoderGroupViewModel viewModel)
        {
            return;
        }
        this.viewModel = viewModel;
    }
}
