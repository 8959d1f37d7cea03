/*
 * Code-behind for one channel row; it keeps a typed reference to the row's current data context.
 */
using Velbebex.ViewModels.Dialogs.ChannelSetup;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Dialogs.ChannelSetup;

    /// <summary>
    /// Interaction logic for ChannelItemView.xaml
    /// </summary>
    internal sealed partial class ChannelItemView : UserControl
    {
        private ChannelItemViewModel? _viewModel;

        public ChannelItemView()
        {
            InitializeComponent();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The as cast leaves the field null when the new data context is some other type or
            // has been cleared.
            _viewModel = e.NewValue as ChannelItemViewModel;
        }
    }
