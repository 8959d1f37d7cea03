/*
 * Runs the view model's ShowPanel command on a drop-down click only when the press began on the
 * expander header and the pointer stayed on it; a flag set on preview mouse-down and cleared on
 * mouse leave links those events.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.ViewModels.Masks;

namespace GarraRio.Wpf.Masks
{
    /// <summary>
    /// Interaction logic for MaskGroupView.xaml
    /// </summary>
    internal sealed partial class MaskGroupView : UserControl
    {
        private MaskGroupViewModel _viewModel;
        /// <summary>
        /// Set by header mouse-down, cleared by mouse leave or by a handled drop-down click.
        /// </summary>
        private bool _isInternalClick;

        public MaskGroupView()
        {
            InitializeComponent();
            DataContextChanged += this.OnDataContextChanged;
        }

        private void OnMaskDropDownClicked(object sender, MouseButtonEventArgs e)
        {
            if (this._isInternalClick)
            {
                this._viewModel.ShowPanel.Execute(null);
                this._isInternalClick = false;
                e.Handled = true;
            }
        }

        private void OnExpanderHeaderPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this._isInternalClick = true;
        }

        private void OnExpanderHeaderMouseLeave(object sender, MouseEventArgs e)
        {
            this._isInternalClick = false;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Any other data context type keeps the previous view model.
            if (this.DataContext is not MaskGroupViewModel viewModel)
                return;

            this._viewModel = viewModel;
        }
    }
}
