/*
 * Builds the measurements panel, labels its button, and stores a view model that is either passed
 * in through SetViewModel or taken from the data context.
 */
using System.Windows;
using System.Windows.Markup;
using Velbebex.ViewModels.MoreTools.ToolsPanel;

namespace GarraRio.Wpf.MoreTools.ToolsPanel;

internal sealed partial class MeasurementsToolsPanelView : IComponentConnector
{
    public MeasurementsToolsPanelView()
    {
        InitializeComponent();

        Measurements.LabelResourceId = "TextsStats.Label";
        DataContextChanged += OnDataContextChanged;
    }

    public void SetViewModel(MeasurementsToolsPanelViewModel viewModel)
    {
        ViewModel = viewModel;
    }


    #region Private Event Handlers

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Unlike a plain cast, a null or non-matching context leaves the current view model in
        // place.
        if (e.NewValue is MeasurementsToolsPanelViewModel viewModel)
        {
            SetViewModel(viewModel);
        }
    }
    #endregion

    private MeasurementsToolsPanelViewModel? ViewModel;
}
