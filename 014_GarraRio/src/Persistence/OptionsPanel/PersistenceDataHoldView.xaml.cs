using System.Windows.Controls;

namespace GarraRio.Wpf.Persistence.OptionsPanel;

/// <summary> Interaction logic for PersistenceDataHoldView.xaml </summary>
internal sealed partial class PersistenceDataHoldView : UserControl
{
  /// <summary>
  /// Only loads the XAML layout; nothing else is set here.
  /// </summary>
  public PersistenceDataHoldView() => InitializeComponent();
}
