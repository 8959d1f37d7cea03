using MelnoZa.Common;
using System.Drawing;
using System.Windows.Forms;

namespace CylinderCompression
{
    /// <summary>
    /// A bargraph with a 100% accelleration axis (it is actually a modifyed pressure axis but are shown as percentage)
    /// </summary>
    public class CompressionBarGraphView : BarGraphView
    {
        public CompressionBarGraphView()
        { 
            ValuesVisible = true;

            LabelX.Visible = false;

            LabelY.Visible = false;

            AccelUnit = new BrivaVik.Units.FormattedUnitBase(BrivaVik.Units.StaticUnits.Percentage, "{0:0}");

            Title.Text = CylinderCompression.Properties.Resources.GetResourceText98();

            AccelAxisY.TextAlign = ContentAlignment.MiddleLeft;
        }
    }
}
