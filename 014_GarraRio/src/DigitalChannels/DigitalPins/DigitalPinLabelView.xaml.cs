using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.DigitalChannels.DigitalPins {
    //*****************************************************************************
    /// <summary>
    /// Interaction logic for the digital pin label view.
    internal sealed partial class DigitalPinLabelView : UserControl {

        //-------------------------------------------------------------------------
        #region - - -   constructors   - - - - - - - - - - - - - - - - - - - - -

        public DigitalPinLabelView() { InitializeComponent(); }

        #endregion  // - - -   constructors   - - - - - - - - - - - - - - - 

        //-------------------------------------------------------------------------
    } // end of class DigitalPinLabelView

} // end of namespace GarraRio.Wpf.DigitalChannels.DigitalPins
