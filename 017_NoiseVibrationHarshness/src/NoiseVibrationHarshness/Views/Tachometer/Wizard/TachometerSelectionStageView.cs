/*
 * Wizard step that hosts a reference speed source selector inside an ElementHost and shows help
 * text bound to a view model taken from the service provider. Each time the step is shown, it
 * first raises MoveToTab with VersusOrder and then resolves the selector.
 */
using MelnoZa.Common.WizardSteps;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.ViewModels.Tachometer.Wizard;
using System.ComponentModel;
using TSWizards;

namespace NoiseVibrationHarshness.Views.Tachometer.Wizard;

public partial class TachometerSelectionStageView : BaseStepNoHelp, IMoveToTabNotifier
{
    private readonly IServiceProvider _serviceProvider;
    private Action<NVHTab>? _moveToTab;
    private TachometerSelectionStageViewModel? _viewModel;
    public TachometerSelectionStageView(IServiceProvider serviceProvider)
    {
        _serviceProvider = serviceProvider;
        InitializeComponent();

        _promptLabel.Text = Properties.Resources.TachometerSelectorStageView_Prompt;
        // This goes through the DataContext setter, so the binding source is pointed at the view
        // model and helpText shows its HelpText.
        DataContext = serviceProvider.GetRequiredService<TachometerSelectionStageViewModel>();
    }
    public event Action<NVHTab>? MoveToTab
    {
        add => _moveToTab += value;
        remove => _moveToTab -= value;
    }
    /// <summary>
    /// Dispose also disposes this view model and sets it to null.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public TachometerSelectionStageViewModel? DataContext
    {
        get => _viewModel;
        set
        {
            _viewModel = value;
            // With no view model, the binding source gets the type back, as in the designer.
            viewModelBindingSource.DataSource = value is null ? typeof(TachometerSelectionStageViewModel) : value;
        }
    }
    public void InvokeMoveToTabEvent(NVHTab tab)
    {
        _moveToTab?.Invoke(tab);
    }
    protected override void OnShowStep(ShowStepEventArgs e)
    {
        InvokeMoveToTabEvent(NVHTab.VersusOrder);

        base.OnShowStep(e);
        // Resolved on every show and placed into the ElementHost, replacing any earlier child.
        _sourceSelectorView.Child = _serviceProvider.GetRequiredService<ReferenceSpeedSourceSelectorView>();
    }
}
