/*
 * Holds a vibration's central frequency, marker label and id, plus a mutable rectangle that is
 * assigned after construction.
 */
using NoiseVibrationHarshness.Vibrations;
using System.Drawing;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Controls.FFTLineGraph;

public class MarkerBoundBox
{
    private readonly double centralFrequency;
    private readonly string marker;
    /// <summary>
    /// The only field that can change; it stays empty until Rect is set.
    /// </summary>
    private Rectangle rect;
    private readonly Vibration id;

    public MarkerBoundBox(double frequency, string marker, Vibration id)
    {
        centralFrequency = frequency;
        this.marker = marker;
        this.id = id;
    }

    public double CentralFrequency { get { return centralFrequency; } }

    public string Marker { get { return marker; } }

    public Rectangle Rect
    {
        get { return rect; }
        set { rect = value; }
    }

    public Vibration Id { get { return id; } }
}
