namespace GarraRio.Wpf.Viewports.Views;

using System.Windows.Controls;

/// <summary>
/// Interaction logic for ManageGraphView.xaml.
/// </summary>
internal sealed partial class ManageGraphView : UserControl
{
   /// <summary>
   /// Initializes a new instance of the <see cref="ManageGraphView"/> class.
   /// </summary>
   public ManageGraphView()
   {
      // Loads the XAML content; named elements are null until this has run.
      this.InitializeComponent();
   }
}
