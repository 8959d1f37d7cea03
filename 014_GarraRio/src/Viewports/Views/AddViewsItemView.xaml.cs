namespace GarraRio.Wpf.Viewports.Views;

using System.Windows.Controls;

/// <summary>
/// Interaction logic for AddViewsItemView.xaml.
/// </summary>
internal sealed partial class AddViewsItemView : UserControl
{
   /// <summary>
   /// Initializes a new instance of the <see cref="AddViewsItemView"/> class.
   /// </summary>
   public AddViewsItemView()
   {
      // Loads the XAML content; named elements are null until this has run.
      this.InitializeComponent();
   }
}
