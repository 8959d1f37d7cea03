/*
 * Code-behind that sets the line-drawing label's text from the shared persistence localizer after
 * the XAML loads.
 */
using System.Windows.Controls;

using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.Persistence.OptionsPanel;

/// <summary> Interaction logic for PersistenceLineDrawingView.xaml </summary>
internal sealed partial class PersistenceLineDrawingView : UserControl
{
  private static readonly Localizer rm = VelbebexIoC.Default.Resolve<Localizer>("PersistenceOptionsPanel");

  public PersistenceLineDrawingView()
  {
    this.InitializeComponent();
    // Runs after InitializeComponent so that the named label already exists.
    this.PersistenceLineDrawing.Content = rm.GetString("UI.OptionsPanel.Persistence.LineDrawing");
  }
}
