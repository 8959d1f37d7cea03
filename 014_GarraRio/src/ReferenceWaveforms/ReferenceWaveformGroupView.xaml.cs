using System.Windows.Controls;
using System.Windows.Input;

using Velbebex.ViewModels.ReferenceWaveforms;

namespace GarraRio.Wpf.ReferenceWaveforms;

/// <summary>
/// This is a User control used to display an element in flat file database of user's
/// Reference Waveforms.
/// </summary>
internal sealed partial class ReferenceWaveformGroupView : UserControl
{
   /// <summary>
   /// The instance of the view model associated with
   /// the user control's DataContext.
   /// </summary>
   private ReferenceWaveformGroupViewModel? _viewModel;

   /// <summary>
   /// Whether any mouse button has been clicked inside
   /// user control.
   /// </summary>
   private bool _mouseDown = false;

   /// <summary>
   /// Constructs a new instance of <see cref="ReferenceWaveformGroupView"/>
   /// </summary>
   public ReferenceWaveformGroupView()
   {
      this.InitializeComponent();

      this.DataContextChanged += this.ReferenceWaveformViewCtrl_DataContextChanged;
   }

   /// <summary>
   /// Behaviour to allow making the control "clickable". This is
   /// the PreviewMouseLeftButtonUp handler that triggers the dropdown panel.
   /// </summary>
   /// <param name="sender">
   /// The event source.
   /// </param>
   /// <param name="e">
   /// The mouse button event args.
   /// </param>
   private void OnItemClicked(object sender, MouseButtonEventArgs e)
   {
      // Only a press that began inside this control counts as a click. A release after dragging in
      // from outside is ignored.
      if (!this._mouseDown)
      {
         return;
      }

      // The view model is null until a group view model arrives as DataContext. A click then does
      // nothing but is still marked handled.
      this._viewModel?.ShowPanel.Execute(null);

      // Handling the preview release stops the bubbling button-up event from reaching other
      // handlers.
      e.Handled = true;

      // The flag is cleared so that each click needs a fresh press.
      this._mouseDown = false;
   }

   /// <summary>
   /// Set a flag for whether the <see cref="UserControl"/> has been
   /// clicked.
   /// </summary>
   /// <param name="sender">
   /// The event source.
   /// </param>
   /// <param name="e">
   /// The mouse button event args.
   /// </param>
   private void OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
   {
      this._mouseDown = true;
   }

   /// <summary>
   /// Set a flag for whether the <see cref="UserControl"/> has been
   /// unclicked.
   /// </summary>
   /// <param name="sender">
   /// The event source.
   /// </param>
   /// <param name="e">
   /// The mouse event args.
   /// </param>
   private void OnMouseLeave(object sender, MouseEventArgs e)
   {
      // Leaving the control cancels a pending click, so releasing back inside does nothing.
      this._mouseDown = false;
   }

   /// <summary>
   /// Callback for when the associated view model instance
   /// of the control is changed.
   /// </summary>
   /// <param name="sender">
   /// The source of the event.
   /// </param>
   /// <param name="e">
   /// The event args.
   /// </param>
   private void ReferenceWaveformViewCtrl_DataContextChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
   {
      // A null or unrelated DataContext keeps the previous view model.
      if (e.NewValue is not ReferenceWaveformGroupViewModel viewModel)
      {
         return;
      }

      this._viewModel = viewModel;
   }
}
