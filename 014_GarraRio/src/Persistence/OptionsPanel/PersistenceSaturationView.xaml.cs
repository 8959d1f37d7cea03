/*
 * Code-behind that localizes the saturation label and opens its calculator popup on mouse input,
 * reporting the event as handled when the popup opens.
 */
using System.Windows.Controls;
using System.Windows.Input;

using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.Persistence.OptionsPanel;

/// <summary> Interaction logic for PersistenceSaturationView.xaml </summary>
internal sealed partial class PersistenceSaturationView : UserControl
{
  private static readonly Localizer rm = VelbebexIoC.Default.Resolve<Localizer>("PersistenceOptionsPanel");

  public PersistenceSaturationView()
  {
    this.InitializeComponent();
    this.PersistenceSaturation.Content = rm.GetString("UI.OptionsPanel.DPO.Layer8.Saturation");
  }

  /// <summary>
  /// Handled takes OpenPopup's result, so a false result lets the event keep routing.
  /// </summary>
  private void
  OnSaturationSelectAll(object sender, MouseButtonEventArgs e) => e.Handled = SaturationCalculator.OpenPopup();
}
