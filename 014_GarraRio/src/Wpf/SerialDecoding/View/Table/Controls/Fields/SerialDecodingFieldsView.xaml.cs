namespace GarraRio.Wpf.SerialDecoding.Table.Controls.Fields
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Converters;
    using global::Converters;
    using Velbebex.MVVM;
    using Velbebex.Services.PopupService;
    using GarraRio.Wpf.Helpers.PopupService;
    /// <summary>
    /// User Control - Serial Decoding Fields
    /// </summary>
    internal sealed partial class SerialDecodingFieldsView : TableControlBase
	{
        /// <summary>
        /// The popup service.
        /// </summary>
        private static readonly IPopupService popupService = Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve <IPopupService>("");
        /// <summary>
        /// Popup
        /// </summary>
        private PopupWindow ivPopup;
		/// <summary>
        /// User Control Fields.
		/// </summary>
		public SerialDecodingFieldsView()
		{
            // Loads the markup; PopupAnchor used by the field setup popup is only set after this.
            this.InitializeComponent();
		}
		/// <summary>
		/// Uses dependency injection to pop up the field settings table.
		/// </summary>
		/// <param name="sender">Object that raised the event.</param>
		/// <param name="e">Event parameters associated with the event.</param>
		private void OnButtonPreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Handled is true only when a new popup opened. A press while one is open, or a failed
			// show, still reaches other handlers.
			e.Handled = this.DisplayFieldSetup();
		}
        /// <summary>
        /// Opens the field setup popup beside this control and shares its data context. Returns
        /// true only when a new popup was shown, so at most one popup per view is open.
        /// </summary>
        private bool DisplayFieldSetup()
        {
            //  If the pop up is already displayed return.
            if (this.ivPopup is not null)
            {
                return false;
            }
            //  Display our pop up control.
            this.ivPopup = popupService.ShowPopupWindow(
                this.PopupAnchor,
                new PopupPropertySettings
                {
                    HasTitleBar = false,
                    CanPopOut = false,
                    Positions =
                    [
                        new PopupPosition(
                            new PopupParent(this),
                            0)
                        {
                            //  Pop from the top right of the button.
                            ParentRelation = PopupRelation.TopRight,
                            //  to the top left of our popup.
                            ChildRelation = PopupRelation.TopLeft
                        }
                    ]
                }) as PopupWindow;
            //  Check the popup window was shown.
            if (this.ivPopup is null)
            {
                // The service result is cast with "as", so a result that is not a PopupWindow is
                // treated as not shown.
                return false;
            }
            //  Use our data context on our popup.
            this.ivPopup.DataContext = this.DataContext;
            //  Handle the popup closing.
            this.ivPopup.Deactivated += this.OnPopupDeactivated;
            //  Return.
            return true;
        }
        /// <summary>
        ///  Cleans up the popup when it is deactivated.
        /// </summary>
        /// <param name="sender">Object that raised the event.</param>
        /// <param name="e">Event parameters associated with the event.</param>
        private void OnPopupDeactivated(object? sender, EventArgs e)
        {
            //  Check we have a popup.
            if (this.ivPopup is null)
            {
                // A deactivation with no tracked popup has nothing to clean up.
                return;
            }
            //  Cleanup our deactivated event.
            this.ivPopup.Deactivated -= this.OnPopupDeactivated;
            //  Close the popup.
            if (!this.ivPopup.IsClosed)
            {
                // IsClosed is checked so an already closed popup is not popped down again.
                // Clearing the field below lets the next press open a new popup.
                popupService.PopDown(this.ivPopup);
            }
            //  Cleanup our pop up.
            this.ivPopup = null;
        }
    }
}
