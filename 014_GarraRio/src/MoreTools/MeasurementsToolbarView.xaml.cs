/*
 * Code-behind for a toolbar control that sets its button's label resource key and stores a
 * measurements view model whenever its data context changes.
 */
using System.Windows;
using System.Windows.Controls;
using Velbebex.ViewModels.MoreTools.Toolbar;

namespace GarraRio.Wpf.MoreTools;

internal sealed partial class MeasurementsToolbarView : UserControl
{
    private MeasurementsToolbarViewModel Model;

    public MeasurementsToolbarView()
    {
        InitializeComponent();

        DataContextChanged += OnDataContextChanged;
        Measurements.LabelResourceId = "k_button_measurements_tips_subtitle";
    }

    public void SetViewModel(MeasurementsToolbarViewModel viewModel)
    {
        Model = viewModel;
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Any other data context type, or null, is ignored, so the stored model keeps its earlier
        // value.
        if (e.NewValue is not MeasurementsToolbarViewModel viewModel)
        {
            return;
        }

        SetViewModel(viewModel);
    }
}
