/*
 * Wizard step that shows the static-RPM tachometer settings by placing views from the service
 * provider into two WinForms hosts. The constructor resolves the step's view model and binds it
 * through the DataContext property. Each time the step is shown, it checks the view model's
 * tachometer input type. If that type is not static RPM, it moves the wizard on in the direction
 * it arrived from. Otherwise it raises MoveToTab for the tachometer tab. It then resolves and
 * hosts the settings panel and a connection status view.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using MelnoZa.Common.WizardSteps;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.ViewModels.Tachometer;
using NoiseVibrationHarshness.ViewModels.Tachometer.Wizard;
using TSWizards;
using NoiseVibrationHarshness.Tach;

namespace NoiseVibrationHarshness.Views.Tachometer.Wizard;

[SuppressMessage("Performance", "CA1515:Consider making public types internal", Justification = "WinForms designer requires public types to instantiate the standard form for design-time usage")]
public partial class StaticRpmConfigurationStageView : BaseStepNoHelp, IMoveToTabNotifier
{
    private readonly IServiceProvider _serviceProvider;
    private StaticRpmConfigurationStageViewModel? _dataContext;

    public event Action<NVHTab>? MoveToTab;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public StaticRpmConfigurationStageViewModel? DataContext
    {
        get => _dataContext;
        set
        {
            _dataContext = value;
            // With no view model, the binding source falls back to the view model type, as set in
            // InitializeComponent, so it keeps the type's schema.
            bindingSource1.DataSource = value ?? (object)typeof(StaticRpmConfigurationStageViewModel);
        }
    }

    public StaticRpmConfigurationStageView(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;

        InitializeComponent();

        _promptLabel.Text = Resources.StaticRpmConfigurationStageView_Prompt;
        DataContext = serviceProvider.GetRequiredService<StaticRpmConfigurationStageViewModel>();
    }

    public void InvokeMoveToTabEvent(NVHTab tab) => MoveToTab?.Invoke(tab);

    protected override void OnShowStep(ShowStepEventArgs e)
    {
        base.OnShowStep(e);

        if (DataContext is not null)
        {
            if (DataContext.TachometerInputType != TachInputType.StaticRpm)
            {
                Wizard?.MoveStep(e.Direction, null);
            }
            else
            {
                InvokeMoveToTabEvent(NVHTab.Tachometer);
            }
        }

        // Hosted views are resolved again on every show, whether or not the step was skipped.
        _panelHost.Child = _serviceProvider.GetRequiredService<StaticRpmConfigurationView>();

        ConnectionStatusView connectionView = _serviceProvider.GetRequiredService<ConnectionStatusView>();
        ((ConnectionStatusViewModel)connectionView.DataContext).RunningInWizard = true;
        _connectionStatusHost.Child = connectionView;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            DataContext?.Dispose();
            // Going through the setter also resets the binding source to the view model type.
            DataContext = null;
            components?.Dispose();
        }
        base.Dispose(disposing);
    }
}
