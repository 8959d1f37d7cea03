/*
 * Code-behind for a mask options panel view that updates its title and channel name each time its
 * data context changes, using a localizer resolved for this view.
 */
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using System.Windows;
using Velbebex.ViewModels;
using Velbebex.ViewModels.OptionsPanel;

namespace GarraRio.Wpf.OptionsPanel
{
	/// <summary>
	/// Interaction logic for MaskOptionsPanelView.xaml
	/// </summary>
	internal sealed partial class MaskOptionsPanelView : OptionPanelControl
    {
        /// <summary>
        /// Resolved per instance, using the view's type name as the key.
        /// </summary>
        private readonly Localizer rf = VelbebexIoC.Default.Resolve<Localizer>(nameof(MaskOptionsPanelView));

		public MaskOptionsPanelView() : base(false)
		{
			InitializeComponent();
			DataContextChanged += OnDataContextChanged;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Runs on every context change. The title format gets an empty argument, so any
            // placeholder in it becomes empty.
            Title = string.Format(rf.GetString("MaskTitle"), string.Empty);
            // Only a mask view model supplies a channel name. Any other context leaves the
            // previous ChannelName unchanged.
            if (e.NewValue is MaskOptionsPanelViewModel mov)
            {
                ChannelName = mov.ChannelName;
            }
        }
    }
}
