using System.Windows.Controls;

namespace GarraRio.Wpf.MoreTools.OptionsPanel;

/// <summary>Options view for the send-feedback tool.</summary>
internal sealed partial class SendFeedbackToolView : UserControl
{
    /// <summary>
    /// Loads the XAML-defined content; without this call the view stays empty.
    /// </summary>
    public SendFeedbackToolView() => InitializeComponent();
}
