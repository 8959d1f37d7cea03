/*
 * Code-behind whose mouse handler opens the decay-ticks calculator popup and marks the event
 * handled only when OpenPopup returns true.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.Persistence.OptionsPanel;

/// <summary> Interaction logic for PersistenceDecayTicksView.xaml </summary>
internal sealed partial class PersistenceDecayTicksView : UserControl
{
  public PersistenceDecayTicksView() => InitializeComponent();

  private void OnDecayTicksSelectAll(object sender, MouseButtonEventArgs e) => e.Handled = DecayTicksCalculator.OpenPopup();
}
