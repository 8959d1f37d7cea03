namespace GarraRio.Wpf.OptionsPanel;

/// <summary> Interaction logic for ActionOptionsPanelView.xaml </summary>
internal sealed partial class ActionOptionsPanelView : OptionPanelControl
{
  /// <summary>
  /// true makes the base panel show the channel colour bar.
  /// </summary>
  public ActionOptionsPanelView() : base(true) => InitializeComponent();
}
