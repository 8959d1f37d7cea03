/*
 * Draws compression test data on a WinForms signal chart, choosing channels, axes, pens and
 * markers from CurrentView. The constructor sets a default three-channel layout with two y axes.
 * Update clears the chart and all markers, returns early for a null result, and otherwise rebuilds
 * the layout for the selected view. PressureVoltage shows the compression signal with an optional
 * pressure trace. Raw shows the acquisition channels with bands bounded by the cranking and
 * valid-event ranges. Ignition adds turning-point crosshairs and event-time lines to the filtered
 * signal. CurrentView is read inside Update, so it must be set first.
 */
namespace CylinderCompression.Controls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using CylinderCompression.Analyser;
    using BrivaVik.Controls;
    using BrivaVik.Measurements;
    using BrivaVik.Ranges;
    using BrivaVik.Signals;

    public class CompressionSignalView : BrivaVik.Controls.SignalView
    {
        /// <summary>
        /// Until the setter runs, this holds the enum's default value, and Update draws that view.
        /// </summary>
        private SignalViews signalView;

        /// <summary>
        /// Default layout before any result: channels 0 and 2 use the left axis and channel 1 uses
        /// the right; Update rebuilds axes and channels for each view.
        /// </summary>
        public CompressionSignalView()
        {
            base.Title.Text = global::CylinderCompression.Properties.Resources.GetResourceText07();
            base.LabelX.Text = global::CylinderCompression.Properties.Resources.GetResourceText28();
            base.LabelY.Visible = false;
            base.AxesY.Add(true, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Black, ContentAlignment.MiddleLeft);
            base.AxesY.Add(true, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Black, ContentAlignment.MiddleRight);
            base.ChannelCount = 3;
            base.Channel[0].AxisYIndex = 0;
            base.Channel[0].Pen = Pens.Black;
            base.Channel[1].AxisYIndex = 1;
            base.Channel[1].Pen = Pens.DarkGray;
            base.Channel[2].AxisYIndex = 0;
            base.Channel[2].Pen = Pens.DarkGray;
            base.MouseZooming = ScrollBars.Horizontal;
            // This offset is added to the start of the x range in the PressureVoltage view.
            base.XRangeOffset = EmbeddedData.GetDouble(9);
            base.Invalidate();
            this.Refresh();
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public SignalViews CurrentView
        {
            get
            {
                return signalView;
            }

            set
            {
                signalView = value;
            }
        }

        /// <summary>
        /// After the base Clear, auto-scaling is turned back on for both axes; Update calls this
        /// first, so each view starts auto-scaled.
        /// </summary>
        public void Clear()
        {
            base.Clear();
            base.AutoScaleX = true;
            base.AutoScaleY = true;
        }

        public void Update(CylinderCompression.Analyser.CompressionTestResult result)
        {
            Clear();
            base.AutoScale = true;
            base.MouseMode = MouseModes.Normal;
            base.MouseZooming = ScrollBars.Horizontal;
            base.Marker.Clear();
            // Channel markers are cleared before the null check, so a null result leaves no stale
            // crosshairs from an earlier result.
            for (int index = 0; index < base.Channel.Count; index++)
            {
                base.Channel[index].Marker.Clear();
            }

            if (result == null)
            {
                return;
            }

            switch (CurrentView)
            {
                case SignalViews.PressureVoltage:
                    base.Title.Text = global::CylinderCompression.Properties.Resources.GetResourceText04();
                    base.LabelX.Text = global::CylinderCompression.Properties.Resources.GetResourceText28();
                    base.AxesY.Clear();
                    base.AxesY.Add(false, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Black, ContentAlignment.MiddleLeft);
                    if (result.Arguments.UsePressureSensor)
                    {
                        base.AxesY.Add(true, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.DarkGray, ContentAlignment.MiddleRight);
                    }
                    else
                    {
                        base.AxesY.Add(false, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Black, ContentAlignment.MiddleRight);
                    }

                    base.ChannelCount = 2;
                    base.Channel[0].AxisYIndex = 0;
                    base.Channel[0].Pen = Pens.Black;
                    base.Channel[0].Signal = result.CompressionSignal;
                    // With no compression signal, channel 1 is emptied and the method returns
                    // before the x range is read from a null signal.
                    if (result.CompressionSignal == null)
                    {
                        base.Channel[1].Signal = null;
                        return;
                    }

                    RangeD rangeX = base.Channel[0].Signal.RangeX;
                    if (result.Arguments.UsePressureSensor)
                    {
                        base.Channel[1].AxisYIndex = 1;
                        base.Channel[1].Pen = Pens.DarkGray;
                        base.Channel[1].Signal = result.PressureSignal;

                        // A pressure range narrower than index 20 is widened by index 21 on each
                        // side; for example, 1.0..1.2 with a margin of 0.5 becomes 0.5..1.7.
                        if (base.Channel[1].RangeY.Length < EmbeddedData.GetDouble(20))
                        {
                            base.Channel[1].RangeY = new RangeD(
                                base.Channel[1].RangeY.Low - EmbeddedData.GetDouble(21),
                                base.Channel[1].RangeY.High + EmbeddedData.GetDouble(21));
                        }

                        // The x range is widened to cover both channels, taking the lower start
                        // and the higher end of the two.
                        if (base.Channel[1] != null && base.Channel[1].Signal != null)
                        {
                            var range = base.Channel[1].Signal.RangeX;
                            rangeX = new RangeD(
                                Math.Min(range.Low, rangeX.Low),
                                Math.Max(range.High, rangeX.High));
                        }
                    }

                    // The start is shifted by XRangeOffset from the constructor, while the end
                    // stays at the merged high value.
                    base.RangeX.Set(rangeX.Low + base.XRangeOffset, rangeX.High);
                    return;

                case SignalViews.Raw:
                    base.Title.Text = global::CylinderCompression.Properties.Resources.GetResourceText19();
                    base.ChannelCount = 2;
                    base.Channel[0].Signal = result.Arguments.ChannelA;
                    base.Channel[0].Pen = Pens.Blue;
                    base.AxesY.Clear();
                    base.Channel[0].AxisYIndex = 0;
                    base.LabelX.Text = global::CylinderCompression.Properties.Resources.GetResourceText28();
                    base.AxesY.Add(true, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Blue, ContentAlignment.MiddleLeft);
                    base.AxesY.Add(true, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Red, ContentAlignment.MiddleRight);
                    // Channel 1 is only assigned when a pressure sensor is used; the check below
                    // reads whatever Channel[1].Signal then holds.
                    if (result.Arguments.UsePressureSensor)
                    {
                        base.Channel[1].AxisYIndex = 1;
                        base.Channel[1].Pen = Pens.Red;
                        base.Channel[1].Signal = result.Arguments.ChannelB;
                    }

                    base.Marker.Clear();
                    // Each range gets two bands: one from the index-22 bound to the range's low
                    // edge, and one from its high edge to the index-23 bound.
                    base.Marker.Add(new VerticalBand(new RangeD(EmbeddedData.GetDouble(22), result.CrankingRange.Low)));
                    base.Marker.Add(new VerticalBand(new RangeD(result.CrankingRange.High, EmbeddedData.GetDouble(23))));
                    base.Marker.Add(new VerticalBand(new RangeD(EmbeddedData.GetDouble(22), result.ValidEventsRange.Low)));
                    base.Marker.Add(new VerticalBand(new RangeD(result.ValidEventsRange.High, EmbeddedData.GetDouble(23))));
                    base.AutoScale = true;
                    // The pressure axis is made to cover at least the fixed index-24 to index-25
                    // span, even when the signal's own range is smaller.
                    if (null != base.Channel[1].Signal)
                    {
                        base.Channel[1].RangeY = base.Channel[1].Signal.RangeY.Union(
                            new RangeD(EmbeddedData.GetDouble(24), EmbeddedData.GetDouble(25)));
                    }

                    break;

                case SignalViews.Ignition:
                    base.Title.Text = global::CylinderCompression.Properties.Resources.GetResourceText13();
                    base.AxesY.Clear();
                    base.LabelX.Text = global::CylinderCompression.Properties.Resources.GetResourceText28();
                    // Four channels are allocated, but only channels 0 and 1 are given signals in
                    // this view.
                    base.ChannelCount = 4;
                    base.Channel[0].AxisYIndex = 0;
                    base.Channel[0].Pen = Pens.DarkBlue;
                    base.Channel[0].Signal = result.FilteredSignal;
                    base.AxesY.Add(true, LeftRightAlignment.Left, SystemFonts.DefaultFont, Color.Blue, ContentAlignment.MiddleLeft);
                    base.AxesY.Add(true, LeftRightAlignment.Right, SystemFonts.DefaultFont, Color.Red, ContentAlignment.MiddleRight);
                    // Each turning point gets a crosshair: a horizontal line of half-width index
                    // 26 and a vertical line of half-height index 27; for example, x = 10 with a
                    // half-width of 0.5 spans 9.5..10.5.
                    if (result.TurningPoints != null)
                    {
                        for (int i = 0; i < result.TurningPoints.Length; i++)
                        {
                            TurningPoint point = result.TurningPoints[i];
                            base.Channel[0].Marker.Add(new HorizontalLine(point.Y,
                                new RangeD(point.X - EmbeddedData.GetDouble(26), point.X + EmbeddedData.GetDouble(26))));
                            base.Channel[0].Marker.Add(new VerticalLine(point.X,
                                new RangeD(point.Y - EmbeddedData.GetDouble(27), point.Y + EmbeddedData.GetDouble(27))));
                        }
                    }

                    base.Channel[1].AxisYIndex = 0;
                    base.Channel[1].Pen = Pens.Blue;
                    // This channel shares the left axis with the filtered signal, so both are
                    // drawn on the same y scale.
                    base.Channel[1].Signal = result.SlowBatteryDrop;
                    base.Marker.Clear();
                    base.Marker.Add(new VerticalBand(new RangeD(EmbeddedData.GetDouble(22), result.CrankingRange.Low)));
                    base.Marker.Add(new VerticalBand(new RangeD(result.CrankingRange.High, EmbeddedData.GetDouble(23))));
                    base.Marker.Add(new VerticalBand(new RangeD(EmbeddedData.GetDouble(22), result.ValidEventsRange.Low)));
                    base.Marker.Add(new VerticalBand(new RangeD(result.ValidEventsRange.High, EmbeddedData.GetDouble(23))));
                    // One full-height vertical line is drawn per entry in Times; a null array
                    // simply adds none.
                    if (result.Times != null)
                    {
                        for (int i = 0; i < result.Times.Length; i++)
                        {
                            base.Marker.Add(new VerticalLine(result.Times[i]));
                        }
                    }

                    base.AutoScale = true;
                    break;
            }
        }
    }
}
