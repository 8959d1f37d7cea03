using System.Windows.Controls;

namespace GarraRio.Wpf.Persistence.OptionsPanel;

/// <summary> Interaction logic for PersistencePresetView.xaml </summary>
internal sealed partial class PersistencePresetView : UserControl
{
  /// <summary>
  /// Only loads the XAML layout; nothing else is set here.
  /// </summary>
  public PersistencePresetView() => InitializeComponent();
}
