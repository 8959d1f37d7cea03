/*
 * Turns a press and release on the view's content into a ShowPanel command on the bound group view
 * model, and ignores a release that comes after the pointer left the control.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.ViewModels.DemoSignals;

namespace GarraRio.Wpf.DemoSignals
{
    /// <summary>
    ///     Interaction logic for DemoSignalsGroup.xaml
    /// </summary>
    /// <inheritdoc />
    internal sealed partial class DemoSignalsGroupView : UserControl
    {
        private DemoSignalsGroupViewModel _viewModel;
        /// <summary>
        /// Set by a press and cleared by leaving the control or by a handled release, so press,
        /// leave, release runs nothing.
        /// </summary>
        private bool _dragging;

        public DemoSignalsGroupView()
        {
            InitializeComponent();

            DataContextChanged += LozengeView_DataContextChanged;
        }

        private void OnContentPreviewMouseDown(object sender, MouseButtonEventArgs e) => _dragging = true;

        private void OnMouseLeave(object sender, MouseEventArgs e) => _dragging = false;

        private void OnContentPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!_dragging)
            {
                return;
            }
            
            _viewModel.ShowPanel.Execute(null);

            _dragging = false;
            // Marking the release handled stops it routing further.
            e.Handled = true;
        }

        private void LozengeView_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // Any other DataContext value keeps the view model captured before.
            if (e.NewValue is DemoSignalsGroupViewModel lozengeVm)
                _viewModel = lozengeVm;
        }
    }
}
