using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.DigitalChannels.DigitalPins {
    //*****************************************************************************
    /// <summary>
    /// Interaction logic for the digital pin container view.
    internal sealed partial class DigitalPinsView : UserControl {

        //-------------------------------------------------------------------------
        #region - - -   constructors   - - - - - - - - - - - - - - - - - - - - -

        public DigitalPinsView() { InitializeComponent(); }

        #endregion  // - - -   constructors   - - - - - - - - - - - - - - - 

        //-------------------------------------------------------------------------
    } // end of class DigitalPinsView

} // end of namespace GarraRio.Wpf.DigitalChannels.DigitalPins
