/*
 * Sets up and opens a settings popup for one digital pin, anchored to the item's settings button.
 * The constructor fixes the popup's window behaviour. A mouse click routed to EditPinSettings
 * hands the event to the popup and stops it there. When the popup loads, it gets two candidate
 * placements relative to that button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.Services.PopupService;
using GarraRio.Wpf.Controls.Buttons;
using GarraRio.Wpf.Helpers.PopupService;

namespace GarraRio.Wpf.DigitalChannels.DigitalPins {
    //*****************************************************************************
    /// <summary>
    /// Interaction logic for the digital pin item view.
    internal sealed partial class DigitalPinsItemView : UserControl {

        //-------------------------------------------------------------------------
        #region - - -   constructors   - - - - - - - - - - - - - - - - - - - -

        public DigitalPinsItemView()
        {
          // Must run first: it assigns the PinSettingsPopup field from the XAML, which the lines
          // below dereference.
          InitializeComponent();

          // The popup shows no title and keeps its own width; it stays a fixed, non-maximizable,
          // non-detachable popup with a close button, activated when shown.
          PinSettingsPopup.PopupTitle           = string.Empty;
          PinSettingsPopup.UseParentWidth       = false;
          PinSettingsPopup.CanMaximize          = false;
          PinSettingsPopup.TitleIsResourceId    = false;
          PinSettingsPopup.CanPopOut            = false;
          PinSettingsPopup.ShowCloseButton      = true;
          PinSettingsPopup.ActivateWhenShowing  = true;
        }

        #endregion  // - - -   constructors   - - - - - - - - - - - - - - -

        //-------------------------------------------------------------------------
        #region - - -   event listeners   - - - - - - - - - - - - - - - - - -

        //.........................................................................
        private void EditPinSettings(object sender, MouseButtonEventArgs e)
        {
          PinSettingsPopup.HandleParentClick(e);
          // Marking the routed event handled keeps ancestor handlers from also reacting to this
          // click.
          e.Handled = true;
        }

        //.........................................................................
        private void PinSettingsPopup_Loaded(object sender, RoutedEventArgs e)
        {
          // Positions are set on load, when SettingsButton exists in the visual tree to anchor
          // against.
          PopupParent settingsParent = new (SettingsButton);
          // The first entry aligns the popup's left edge with the button's left edge; the second
          // puts the popup's left edge at the button's right edge.
          PinSettingsPopup.Positions =
            [ new PopupPosition (settingsParent, false)
              { ParentRelation  = (PopupRelation)DockType.Left,
                ChildRelation   = (PopupRelation)DockType.Left
              },
              new PopupPosition (settingsParent, false)
              { ParentRelation  = (PopupRelation)DockType.Right,
                ChildRelation   = (PopupRelation)DockType.Left
              }
            ];
          // Applies the new position list to the popup.
          PinSettingsPopup.UpdatePositions();
        }

        //-------------------------------------------------------------------------
        #endregion  // - - -   event listeners   - - - - - - - - - - - - - - - 

    } // end of class DigitalPinsItemView

} // end of namespace GarraRio.Wpf.DigitalChannels.DigitalPins
