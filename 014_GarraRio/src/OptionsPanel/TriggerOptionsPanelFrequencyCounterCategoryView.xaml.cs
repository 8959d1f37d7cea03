using System.Windows.Controls;

namespace GarraRio.Wpf.OptionsPanel;

/// <summary>   A trigger options panel frequency counter category view. </summary>
internal sealed partial class TriggerOptionsPanelFrequencyCounterCategoryView : UserControl
{
    /// <summary>   Initializes a new instance of the <see cref="TriggerOptionsPanelFrequencyCounterCategoryView"/> class. </summary>
    public TriggerOptionsPanelFrequencyCounterCategoryView()
    {
        // Loads the XAML-defined content; this view adds no further code-behind logic.
        InitializeComponent();
    }
}
