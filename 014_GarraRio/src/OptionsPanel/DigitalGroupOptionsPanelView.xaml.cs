/*
 * Code-behind for a tabbed options panel view, which loads its XAML and puts the tab control back
 * on its first tab when the data context changes.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.ViewModels;

namespace GarraRio.Wpf.OptionsPanel
{
    /// <summary>
    /// Interaction logic for DigitalGroupOptionsPanelView.xaml
    /// </summary>
    internal sealed partial class DigitalGroupOptionsPanelView : OptionPanelControl
    {
        public DigitalGroupOptionsPanelView() : base(false)
        {
            InitializeComponent();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Index 0 is the first tab, so a new data context always opens on that tab.
            DigitalGroupOptionsTabControl.SelectedIndex = 0;
        }
    }
}
