/*
 * Modal WPF window that hosts advanced-option panels resolved from the service provider: graph,
 * FFT, filter and feature panels always, plus a vehicle communications panel in 64-bit processes.
 * OK asks every panel to apply its options before closing with a true result, while Cancel closes
 * with false. Reset to defaults first restores the shared AdvancedOptions settings object, then
 * makes every panel reload from it, and finally raises the handlers registered through
 * AddDefaultsReset.
 */
using NoiseVibrationHarshness.Settings;
using NoiseVibrationHarshness.Vibrations;
using Microsoft.Extensions.DependencyInjection;
using System.Windows;
using System.Windows.Interop;

namespace NoiseVibrationHarshness.Views.Dialogs.AdvancedOptions;

internal sealed partial class AdvancedOptionsView : Window
{
    private readonly IServiceProvider _services;
    private EventHandler? _settingsReloaded;
    private readonly IEnumerable<IAdvancedOptionsPanel> _panels;

    public AdvancedOptionsView(IServiceProvider services)
    {
        _services = services;

        List<IAdvancedOptionsPanel> panels = new(4)
        {
            services.GetRequiredService<GraphOptionsView>(),
            services.GetRequiredService<FFTOptionsView>(),
            services.GetRequiredService<FilterOptionsView>(),
            services.GetRequiredService<FeatureOptionsView>(),
        };

#pragma warning disable CA1416 // This call site is reachable on all platforms.
        if (Environment.Is64BitProcess)
        {
            // Inserting at index 3 puts this panel after the filter panel and before the feature
            // panel, so the order becomes graph, FFT, filter, vehicle communications, feature.
            panels.Insert(3, services.GetRequiredService<VehicleCommunicationsOptionsView>());
        }
#pragma warning restore CA1416

        _panels = panels;

        InitializeComponent();
    }

    /// <summary>
    /// Adds the handler without a lock. The current delegate list is combined with the new handler,
    /// and the result is stored only if the field still holds the list that was read. If another
    /// thread changed it meanwhile, CompareExchange returns the newer list and the loop retries
    /// with that list.
    /// </summary>
    public void AddDefaultsReset(EventHandler eventHandler)
    {
        EventHandler possibleNewValue;

        EventHandler comparand = _settingsReloaded;
        EventHandler initialValue;
        do
        {
            initialValue = comparand;

            possibleNewValue = (EventHandler)Delegate.Combine(initialValue, eventHandler);
        }
        while (!ReferenceEquals(initialValue,
            comparand = Interlocked.CompareExchange(
                ref _settingsReloaded,
                possibleNewValue,
                initialValue)));
    }

    /// <summary>
    /// Uses the same compare-and-swap loop as AddDefaultsReset, but with Delegate.Remove. Removing
    /// a handler that is not in the list leaves the list unchanged.
    /// </summary>
    public void RemoveDefaultsReset(EventHandler eventHandler)
    {
        EventHandler possibleNewValue;

        EventHandler comparand = _settingsReloaded;
        EventHandler initialValue;
        do
        {
            initialValue = comparand;

            possibleNewValue = (EventHandler)Delegate.Remove(initialValue, eventHandler);
        }
        while (!ReferenceEquals(initialValue,
            comparand = Interlocked.CompareExchange(
                ref _settingsReloaded,
                possibleNewValue,
                initialValue)));
    }

    public IEnumerable<IAdvancedOptionsPanel> Panels => _panels;

    public void SetWin32Owner(System.Windows.Forms.IWin32Window owner)
    {
        // Owner is set through the raw window handle so that a Windows Forms window can own this
        // WPF dialog.
        new WindowInteropHelper(this).Owner = owner.Handle;
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
        foreach (var panel in Panels)
        {
            panel.ApplyOptions();
        }

        // Every panel has applied its options before this runs. In a window shown with ShowDialog,
        // setting DialogResult also closes it.
        DialogResult = true;
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
    }

    private void ResetToDefaultsButton_Click(object sender, RoutedEventArgs e)
    {
        var settings = _services.GetRequiredService<NoiseVibrationHarshness.Settings.AdvancedOptions>();

        // Defaults must be written before the panels reload, so that each panel reads the reset
        // values. Subscribers are notified last, after the panels already show those values.
        settings.SetDefaultValues();

        foreach (var panel in Panels)
        {
            panel.ReloadValues();
        }

        _settingsReloaded?.Invoke(this, EventArgs.Empty);
    }
}
