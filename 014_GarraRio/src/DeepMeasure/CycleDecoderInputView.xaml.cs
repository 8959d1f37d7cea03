/*
 * User control code-behind whose constructor just loads the XAML-declared content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.DeepMeasure
{
    internal sealed partial class CycleDecoderInputView : UserControl
    {
        public CycleDecoderInputView()
        {
            InitializeComponent();
        }
    }
}
