using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.DigitalChannels.DigitalPins {
    //*****************************************************************************
    /// <summary>
    /// Interaction logic for the digital pin settings view.
    internal sealed partial class DigitalPinSettingsView : UserControl {

        //-------------------------------------------------------------------------
        #region - - -   constructors   - - - - - - - - - - - - - - - - - - - - -

        public DigitalPinSettingsView() { InitializeComponent(); }

        #endregion  // - - -   constructors   - - - - - - - - - - - - - - - 

        //-------------------------------------------------------------------------
    } // end of class DigitalPinSettingsView

} // end of namespace GarraRio.Wpf.DigitalChannels.DigitalPins
