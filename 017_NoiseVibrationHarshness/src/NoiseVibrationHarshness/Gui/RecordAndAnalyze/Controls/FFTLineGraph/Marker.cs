/*
 * A graph marker that keeps its position in a base unit (Hz, dB SPL at 1 kHz, g or order) and
 * converts it to and from an axis's units. MoveTo turns a pixel point into a clamped axis value
 * and stores it back in base units. A marker pushed to either end of its axis becomes inactive and
 * records which end, so DisplayValueOnAxis can draw it at that edge.
 */
using MelnoZa.Common;
using Velbebex.Automotive.DSP;
using BrivaVik.Ranges;
using BrivaVik.Units;
using System;
using System.Drawing;
using System.Windows.Forms;
using Range = BrivaVik.Ranges.Range;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

public class Marker
{
    private double markerValue;
    private bool active;
    private Orientation orientation;
    private InactivePosition inactivePosition;

    public double Value
    {
        get { return markerValue; }
        set { markerValue = value; }
    }

    public bool Active
    {
        get { return active; }
        set { active = value; }
    }

    public Orientation Orientation
    {
        get { return orientation; }
        set { orientation = value; }
    }

    public InactivePosition InactivePosition
    {
        get { return inactivePosition; }
        set { inactivePosition = value; }
    }

    /// <summary>
    /// Throws ArgumentException for any unit type outside the four handled, so IsOnAxis and
    /// DisplayValueOnAxis throw for such axes too.
    /// </summary>
    public double ValueInUnits(UnitBase unit)
    {
        if (unit.IsFrequency()) return unit.ConvertFromHz(Value);
        if (unit.IsSoundPressure()) return unit.ConvertFromDecibelSplAt1KHz(Value);
        if (unit.IsAcceleration()) return unit.ConvertFromAccelerationInG(Value);
        if (unit.IsOrder()) return Value;

        throw new ArgumentException("Unit type " + unit.Symbol + " could not be converted.", "unit");
    }

    public bool IsOnAxis(Axis axis)
    {
        return axis.Range.Includes(ValueInUnits(axis.Units));
    }

    public bool IsActiveOnAxis(Axis axis)
    {
        if (Active)
            return IsOnAxis(axis);
        else
            return false;
    }

    /// <summary>
    /// Active markers are clamped into the range; inactive ones sit at the range end chosen by
    /// InactivePosition.
    /// </summary>
    public double DisplayValueOnAxis(Axis axis)
    {
        if (Active)
            return axis.Range.Limit(ValueInUnits(axis.Units));
        if (InactivePosition == InactivePosition.High)
            return axis.Range.High;
        else
            return axis.Range.Low;
    }

    /// <summary>
    /// A vertical marker with a null y axis is left unchanged.
    /// </summary>
    public void MoveTo(PointF p, RectangleF graphArea, Axis xAxis, Axis yAxis)
    {
        if (Orientation == Orientation.Horizontal)
        {
            RangeD liveRange = xAxis.Range;

            UnitBase u = xAxis.Units;
            // A point past the right edge maps beyond the range; Limit clamps it to High, so
            // Active becomes false and InactivePosition becomes High.
            double nv = liveRange.Limit(graphArea.XAxisRange().ToRangeD().MappingToRange(liveRange).Invoke(p.X));

            SetValue(u, nv);

            Active = !nv.Equals(liveRange.Low) && !nv.Equals(liveRange.High);
            // A value equal to Low, or any other value, gives Low here.
            InactivePosition = nv.Equals(liveRange.High) ? InactivePosition.High : InactivePosition.Low;
        }
        else if (yAxis is not null)
        {
            RangeD liveRange = yAxis.Range;

            UnitBase u = yAxis.Units;
            // Uses the reversed mapping because screen Y grows downward while axis values grow
            // upward.
            double nv = liveRange.Limit(graphArea.YAxisRange().ToRangeD().MappingToReverseRange(liveRange).Invoke(p.Y));

            SetValue(u, nv);

            Active = !nv.Equals(liveRange.Low) && !nv.Equals(liveRange.High);

            // Unlike the horizontal case, every value except Low gives High.
            InactivePosition = nv.Equals(liveRange.Low) ? InactivePosition.Low : InactivePosition.High;
        }
    }

    private void SetValue(UnitBase u, double nv)
    {
        if (u.IsFrequency()) Value = u.ConvertToHz(nv);
        else if (u.IsSoundPressure()) Value = u.ConvertToDecibelSplAt1KHz(nv);
        else if (u.IsAcceleration()) Value = u.ConvertToAccelerationInG(nv);
        else if (u.IsOrder()) Value = nv;
        else throw new ArgumentException("Unit type " + u.Symbol + " could not be converted.", "unit");
    }
}
