/*
 * Shows a strobe trace and a vibration trace in one signal view, each on its own Y axis, with
 * mouse zooming in both directions. Assigning either signal through its property turns off X
 * auto-scaling and rescales the view. Y auto-scaling is on for vibration and off for strobe.
 */
using BrivaVik.Controls;
using BrivaVik.Signals;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PropshaftBalancing.Controls
{
    public class VibrationStrobeSignalView : SignalView
    {
        public VibrationStrobeSignalView()
        {
            // Adds two Y axes, blue on the left and red on the right. The mapping below puts
            // channel 0 on the left axis and channel 1 on the right.
            AxesY.Add(false, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Blue, ContentAlignment.MiddleLeft);
            AxesY.Add(false, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Red, ContentAlignment.MiddleRight);

            // Channel 1 starts hidden, so only the strobe channel is shown at first.
            Channel[0].Visible = true;
            Channel[1].Visible = false;

            //add strobe at axes index 0
            Channel[0].AxisYIndex = 0;

            //add vibration at axis index 1
            Channel[1].AxisYIndex = 1;
            Channel[0].Pen.Color = Color.DarkBlue;
            Channel[1].Pen.Color = Color.Red;
            ChannelCount = 2;
            AutoScale = false;
            AutoScaleX = true;

            MouseMode = MouseModes.Zooming;
            MouseZooming = ScrollBars.Both;
        }

        /// <summary>
        /// Hidden from the designer's property grid and generated code, since it only mirrors
        /// channel 0's visibility at run time.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool RequiresStrobe
        {
            get { return Channel[0].Visible; }
            set { Channel[0].Visible = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SignalF VibrationSignal
        {
            // The cast throws if channel 1 holds a signal that is not a SignalF.
            get { return (SignalF)Channel[1].Signal; }
            set
            {
                AutoScaleX = false;
                Channel[1].Signal = value;
                AutoScale = true;
                autoScaleNow();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SignalF StrobeSignal
        {
            get { return (SignalF)Channel[0].Signal; }
            set
            {
                AutoScaleX = false;
                Channel[0].Signal = value;
                AutoScale = false;
                autoScaleNow();
            }
        }
    }
}
