using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.ReferenceWaveforms;

/// <summary>
/// Represents a user control used to set the properties of a Reference Waveform.
/// </summary>
internal sealed partial class ReferenceWaveformPropertiesView : UserControl
{
   /// <summary>
   /// Constructs a new instance of type <see cref="ReferenceWaveformPropertiesView"/>.
   /// </summary>
   public ReferenceWaveformPropertiesView()
   {
      this.InitializeComponent();
   }

   /// <summary>
   /// Behaviour to open the calculator popup of the delay field
   /// when it is clicked.
   /// </summary>
   /// <param name="sender">
   /// The event source.
   /// </param>
   /// <param name="e">
   /// Args for mouse button.
   /// </param>
   private void Delay_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
   {
      // The event is handled only when OpenPopup reports true. Otherwise the click reaches the
      // field as usual.
      e.Handled = this.DelayCalculator.OpenPopup();
   }

   /// <summary>
   /// Behaviour to open the calculator popup of the offset field
   /// when it is clicked.
   /// </summary>
   /// <param name="sender">
   /// The event source.
   /// </param>
   /// <param name="e">
   /// Args for mouse button.
   /// </param>
   private void Offset_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
   {
      // This follows the same rule as delay: the click passes through when no popup opens.
      e.Handled = this.OffsetCalculator.OpenPopup();
   }

   /// <summary>
   /// Behaviour to open the calculator popup of the scale field
   /// when it is clicked.
   /// </summary>
   /// <param name="sender">
   /// The event source.
   /// </param>
   /// <param name="e">
   /// Args for mouse button.
   /// </param>
   private void Scale_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
   {
      // This follows the same rule as delay: the click passes through when no popup opens.
      e.Handled = this.ScaleCalculator.OpenPopup();
   }
}
