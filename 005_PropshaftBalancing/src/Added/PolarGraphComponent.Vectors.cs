using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using Velbebex.Automotive.DSP;

namespace PropshaftBalancing.Controls;

// The vector measured from the latest capture and the angle markers the balancing view binds to the graph.
public partial class PolarGraphComponent
{
    private double _amplitude;
    private double _phase;
    private double _maxAmplitude = 1;
    private double _markerDegreesMain;
    private double _markerDegreesSecondry;
    private double _tolerance;

    /// <summary>The magnitude of the vector of the latest capture, drawn as the realtime vector.</summary>
    public double Amplitude
    {
        get => _amplitude;
        set
        {
            _amplitude = value;
            UpdateRealtimeVector();
        }
    }

    /// <summary>The phase (radians) of the vector of the latest capture.</summary>
    public double Phase
    {
        get => _phase;
        set
        {
            _phase = value;
            UpdateRealtimeVector();
        }
    }

    /// <summary>The magnitude drawn at the graph's rim; smaller vectors are drawn in proportion.</summary>
    public double MaxAmplitude
    {
        get => _maxAmplitude;
        set
        {
            _maxAmplitude = value > 0 ? value : 1;
            PerformRefresh();
        }
    }

    /// <summary>The angle (degrees) of the main marker (none at 0).</summary>
    public double MarkerDegreesMain
    {
        get => _markerDegreesMain;
        set
        {
            _markerDegreesMain = value;
            PerformRefresh();
        }
    }

    /// <summary>The angle (degrees) of the second, dashed marker (none at 0).</summary>
    public double MarkerDegreesSecondry
    {
        get => _markerDegreesSecondry;
        set
        {
            _markerDegreesSecondry = value;
            PerformRefresh();
        }
    }

    /// <summary>The tolerance (degrees) drawn either side of the main marker.</summary>
    public double Tolerance
    {
        get => _tolerance;
        set
        {
            _tolerance = value;
            PerformRefresh();
        }
    }

    private void UpdateRealtimeVector()
    {
        using (_componentSyncRoot.EnterScope())
        {
            if (_amplitude > 0)
                _rawCurrentPhasePoints[BalancingVectorType.Realtime] = new BalancingVector(BalancingVectorType.Realtime, Vector.PolarVector(_phase, _amplitude), false);
            else
                _rawCurrentPhasePoints.Remove(BalancingVectorType.Realtime);
        }

        PerformRefresh();
    }

    /// <summary>Draws a vector as a marker at its angle, at the rim when of fixed size, else in proportion to <see cref="MaxAmplitude"/>.</summary>
    private void DrawVectorPoint(Graphics g, BalancingVector vector)
    {
        if (vector?.Vector is null || vector.Vector is PhaselessVector || double.IsNaN(vector.Vector.Phase))
            return;

        var radius = Height / 2d * 0.7;
        var length = vector.FixedSize ? radius : radius * Math.Min(1, vector.Vector.Magnitude / MaxAmplitude);
        using SolidBrush brush = new(vector.Color.IsEmpty ? ForeColor : vector.Color);
        DrawBalancePoint(g, brush, GetPolarCoordinate(_oX, _oY, length, vector.Vector.Phase), vector.Vector.Phase);
        DrawMarker(g, _markerDegreesMain, DashStyle.Solid, radius);
        DrawMarker(g, _markerDegreesSecondry, DashStyle.Dash, radius);
    }

    private void DrawMarker(Graphics g, double degrees, DashStyle style, double radius)
    {
        if (degrees == 0)
            return;

        using Pen pen = new(ForeColor) { DashStyle = style };
        var phase = ProcessingFunctions.DegreeToRadian(degrees);
        g.DrawLine(pen, new PointF(_oX, _oY), GetPolarCoordinate(_oX, _oY, radius, phase));
        if (_tolerance > 0 && style == DashStyle.Solid)
        {
            var tolerance = ProcessingFunctions.DegreeToRadian(_tolerance);
            g.DrawLine(pen, new PointF(_oX, _oY), GetPolarCoordinate(_oX, _oY, radius, phase - tolerance));
            g.DrawLine(pen, new PointF(_oX, _oY), GetPolarCoordinate(_oX, _oY, radius, phase + tolerance));
        }
    }
}

/// <summary>Window styles of the graph's border.</summary>
internal enum WindowStyles
{
    WS_EX_CLIENTEDGE = 0x00000200,
    WS_BORDER = 0x00800000
}

/// <summary>Tick steps of a scale round a circumference of whole millimetres: small, medium and large ticks and labelled ticks.</summary>
internal sealed class GraticuleSteps
{
    public GraticuleSteps(int circumference)
    {
        SmallStep = circumference <= 100 ? 1 : circumference <= 250 ? 2 : circumference <= 500 ? 5 : 10 * Math.Max(1, circumference / 1000);
        MedStep = SmallStep * 5;
        LargeStep = SmallStep * 10;
        LabelStep = LargeStep * 2;
    }

    public int SmallStep { get; }

    public int MedStep { get; }

    public int LargeStep { get; }

    public int LabelStep { get; }
}
