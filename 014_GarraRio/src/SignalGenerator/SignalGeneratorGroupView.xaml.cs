/*
 * Turns a press followed by a release on the panel into one run of the view model's ShowPanel
 * command, using the view model last set as DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.ViewModels.SignalGenerator;

namespace GarraRio.Wpf.SignalGenerator
{
    /// <summary>
    /// Interaction logic for SignalGeneratorGroupView.xaml
    /// </summary>
    internal sealed partial class SignalGeneratorGroupView : UserControl
    {
        SignalGeneratorGroupViewModel _viewModel;
        bool _mouseDown = false;

        public SignalGeneratorGroupView()
        {
            InitializeComponent();
        }

        private void OnPanelMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Without a recorded press or a view model, the release stays unhandled.
            if (!_mouseDown || _viewModel is null)
            {
                return;
            }

            _viewModel.ShowPanel.Execute(null);
            // Marks the routed event handled so further handlers skip this release.
            e.Handled = true;
            _mouseDown = false;
        }

        private void OnPanelDown(object sender, MouseButtonEventArgs e) => _mouseDown = true;

        private void OnPanelUp(object sender, MouseEventArgs e) => _mouseDown = false;

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other DataContext, null included, leaves the previously cached view model in
            // place.
            if (e.NewValue is not SignalGeneratorGroupViewModel viewModel) 
            {
                return;
            }

            _viewModel = viewModel;
        }
    }
}
