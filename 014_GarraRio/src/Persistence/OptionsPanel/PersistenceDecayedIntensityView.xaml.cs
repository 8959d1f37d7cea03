/*
 * Code-behind that fills the intensity label with localized text and opens the calculator popup on
 * mouse input.
 */
using System.Windows.Controls;
using System.Windows.Input;

using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.Persistence.OptionsPanel;

/// <summary> Interaction logic for PersistenceDecayedIntensityView.xaml </summary>
internal sealed partial class PersistenceDecayedIntensityView : UserControl
{
  /// <summary>
  /// Resolved once for the type, so every instance of this view shares one localizer.
  /// </summary>
  private static readonly Localizer rm = VelbebexIoC.Default.Resolve<Localizer>("PersistenceOptionsPanel");

  public PersistenceDecayedIntensityView()
  {
    this.InitializeComponent();
    // This must follow InitializeComponent, which creates the named label.
    this.PersistenceDecayedIntensity.Content = rm.GetString("UI.OptionsPanel.Persistence.Intensity");
  }

  private void OnDecayedIntensitySelectAll(object sender, MouseButtonEventArgs e) => e.Handled = DecayedIntensityCalculator.OpenPopup();
}
