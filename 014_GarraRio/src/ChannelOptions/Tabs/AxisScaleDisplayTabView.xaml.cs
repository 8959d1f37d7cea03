namespace GarraRio.Wpf.ChannelOptions.Tabs
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using GarraRio.Wpf.Controls;

    /// <summary>
    /// AxisScaleDisplayTabView.xaml の相互作用ロジック
    /// </summary>
    internal sealed partial class AxisScaleDisplayTabView : UserControl
    {
        /// <summary>
        ///   Initializes a new instance of the AxisScaleDisplayTabView class. 
        /// </summary>
        public AxisScaleDisplayTabView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        ///   Opens the offset calculator popup when the offset group is clicked.
        /// </summary>
        /// <param name="sender">The the source of the event.</param>
        /// <param name="e">Details of the mouse button event.</param>
        private void OffsetUpDownGroup_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The event is marked handled only when the popup actually opens. This stops the
            // tunnelling click from reaching the up-down controls. Otherwise they still receive
            // it.
            e.Handled = this.OffsetCalculator.OpenPopup();
        }

        /// <summary>
        ///   Opens the scale calculator popup when the scale group is clicked.
        /// </summary>
        /// <param name="sender">The the source of the event.</param>
        /// <param name="e">Details of the mouse button event.</param>
        private void ScaleUpDownGroup_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The same rule applies as for the offset group. The click goes on to the controls
            // when the popup does not open.
            e.Handled = this.ScaleCalculator.OpenPopup();
        }
    }
}
