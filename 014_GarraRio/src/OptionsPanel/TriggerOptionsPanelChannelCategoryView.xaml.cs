using System.Windows.Controls;

namespace GarraRio.Wpf.OptionsPanel;

/// <summary>   The trigger options panel channel category view. </summary>
internal sealed partial class TriggerOptionsPanelChannelCategoryView : UserControl
{
    /// <summary>   Initializes a new instance of the <see cref="TriggerOptionsPanelChannelCategoryView"/> class. </summary>
    public TriggerOptionsPanelChannelCategoryView()
    {
        // Loads the XAML-defined content; this view adds no code-behind logic.
        InitializeComponent();
    }
}
