using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input.StylusPlugIns;

namespace GarraRio.Wpf.MoreTools
{
    /// <summary>
    /// Interaction logic for SerialDecodingToolbarView.xaml
    /// </summary>
    sealed partial class SerialDecodingToolbarView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SerialDecodingToolbarView"/> class.
        /// </summary>
        public SerialDecodingToolbarView()
        {
            // Must stay first: SerialDecoding is only assigned once the XAML loads, so the
            // resource id cannot be set earlier.
            InitializeComponent();
            // set the label to a controlled resource id
            SerialDecoding.LabelResourceId = "MEA_MORE_TOOLS_1_SERIAL_DECODE";
        }
    }
}
