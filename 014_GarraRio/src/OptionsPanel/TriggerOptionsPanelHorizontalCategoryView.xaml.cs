using System.Windows.Controls;

namespace GarraRio.Wpf.OptionsPanel;

/// <summary>   The trigger options panel horizontal category view. </summary>
internal sealed partial class TriggerOptionsPanelHorizontalCategoryView : UserControl
{
    /// <summary>   Initializes a new instance of the <see cref="TriggerOptionsPanelHorizontalCategoryView"/> class. </summary>
    public TriggerOptionsPanelHorizontalCategoryView()
    {
        // Loads the XAML-defined content; this view adds no further code-behind logic.
        InitializeComponent();
    }
}
