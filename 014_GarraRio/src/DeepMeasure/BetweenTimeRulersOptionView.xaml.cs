/*
 * Code-behind for a user control that only loads its XAML-defined layout when constructed.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.DeepMeasure
{
    internal sealed partial class BetweenTimeRulersOptionView : UserControl
    {
        public BetweenTimeRulersOptionView()
        {
            InitializeComponent();
        }
    }
}
