/*
 * Code-behind for the measurement edit-settings view. It keeps a typed reference to its view model
 * and opens the hysteresis calculator popup when the mouse is pressed. The reference follows
 * DataContext through the handler that the parameterless constructor attaches.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Velbebex.ViewModels.Measurements;

using GarraRio.Wpf.Measurements.MeasurementEditSettings;

namespace GarraRio.Wpf.Measurements;

internal sealed partial class MeasurementEditSettingsView : MeasurementEditViewBase
{
    private MeasurementEditSettingsViewModel? editSettingsViewModel = null;

    public MeasurementEditSettingsView()
    {
        this.InitializeComponent();
        // The handler is attached here, so both constructors keep the field in step with
        // DataContext.
        this.DataContextChanged += this.OnDataContextChanged;
    }

    public MeasurementEditSettingsView(MeasurementEditSettingsViewModel viewModel) : this()
    {
        this.editSettingsViewModel = viewModel;
        // Assigning DataContext fires DataContextChanged, which stores this same view model in the
        // field again.
        this.DataContext = this.editSettingsViewModel;
    }

    private void HysteresisCalculatorContainer_PreviewMouseDown(object sender, MouseButtonEventArgs e)
    {
        // The press is marked handled only when OpenPopup returns true; otherwise it carries on to
        // the controls inside.
        e.Handled = this.MeasurementEditSettingsHysteresisCalculator.OpenPopup();
    }

    /// <summary>
    /// A data context of any other type sets the field to null.
    /// </summary>
    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Use the new data context if its a MeasurementEditSettingsViewModel
        this.editSettingsViewModel = e.NewValue as MeasurementEditSettingsViewModel;
    }
}
