/*
 * Code-behind for the basic tab: it keeps a reference to the view model whenever the data context
 * becomes one, and starts the view model's hyperlink id through the shell when a hyperlink asks to
 * navigate.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using GarraRio.Wpf.Controls.Buttons;
using RequestNavigateEventArgs = System.Windows.Navigation.RequestNavigateEventArgs;
using Velbebex.ViewModels.SignalGenerator.OptionsPanel.BasicTab;


namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.BasicTab {
    // Interaction logic for SignalGeneratorBasicTabView.xaml
    internal sealed partial class SignalGeneratorBasicTabView : UserControl {

        public SignalGeneratorBasicTabView()
            => InitializeComponent();

        public SignalGeneratorBasicTabViewModel ViewModel;

        // Update ViewModel reference when data context is changed.
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            // A context of any other type, null included, keeps the earlier ViewModel.
            if (e.NewValue is not SignalGeneratorBasicTabViewModel vm)
                return;

            ViewModel = vm;
        }

        /// <summary>
        /// ViewModel must already be set by a matching data context.
        /// </summary>
        public string HyperlinkId => ViewModel.AwgHyperlinkId;

        /// <summary>
        /// UseShellExecute has the shell open the id with its default handler.
        /// </summary>
        private void HyperlinkRequestNavigate(object sender, RequestNavigateEventArgs e)
            => Process.Start(new ProcessStartInfo(HyperlinkId) {UseShellExecute = true});
    }
}
