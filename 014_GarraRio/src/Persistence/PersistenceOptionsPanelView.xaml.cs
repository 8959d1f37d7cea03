/*
 * Code-behind for the persistence options panel; constructing it only loads its XAML layout.
 */
using System.Windows.Controls;

using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.Persistence;

/// <summary> Interaction logic for PersistenceOptionsPanelView.xaml </summary>
internal sealed partial class PersistenceOptionsPanelView : UserControl
{
  public PersistenceOptionsPanelView() => InitializeComponent();
}
