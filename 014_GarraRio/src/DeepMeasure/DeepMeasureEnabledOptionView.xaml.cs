/*
 * Code-behind that loads this user control's XAML markup and adds no other behaviour.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.DeepMeasure
{
    internal sealed partial class DeepMeasureEnabledOptionView : UserControl
    {
        public DeepMeasureEnabledOptionView()
        {
            InitializeComponent();
        }
    }
}
