/*
 * Hosts the tyre panel in WPF, titled with the localized Tires string and bound to the view model
 * it is constructed with. Advanced is a dependency property that defaults to true, so it can be
 * bound or styled from XAML.
 */
using System.Windows;
using System.Windows.Controls;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor;

namespace NoiseVibrationHarshness.Views.PowertrainEditor;

internal sealed partial class TirePanelView : System.Windows.Controls.UserControl
{
    public static readonly DependencyProperty AdvancedProperty =
        DependencyProperty.Register(nameof(Advanced),
            typeof(bool),
            typeof(TirePanelView),
            new FrameworkPropertyMetadata(true));

    public bool Advanced
    {
        get => (bool) GetValue(AdvancedProperty);
        set => SetValue(AdvancedProperty, value);
    }

    public TirePanelView(TirePanelViewModel viewModel)
    {
        this.InitializeComponent();
        this.Name = Properties.Resources.Tires;
        this.DataContext = viewModel;
    }
}
