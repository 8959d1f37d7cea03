using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.ReferenceWaveforms;

/// <summary>
/// Represents a user control used to display a single element in
/// a user's database of Reference Waveforms.
/// </summary>
internal sealed partial class ReferenceWaveformView : UserControl
{
   /// <summary>
   /// Constructs a new instance of type <see cref="ReferenceWaveformView"/>.
   /// </summary>
   public ReferenceWaveformView()
   {
      // The item click handler below leaves e.Handled unchanged, so clicks keep routing to other
      // handlers.
      this.InitializeComponent();
   }

   /// <summary>
   /// Click handler for the lozenge; it takes no action.
   /// </summary>
   /// <param name="sender">
   /// The event source.
   /// </param>
   /// <param name="e">
   /// The mouse button event args.
   /// </param>
   private void OnItemClicked(object sender, MouseButtonEventArgs e)
   {
   }
}
