using System.Drawing;

namespace PropshaftBalancing.WeightPlacement;

/// <summary>
/// Represents a weight placement point on a polar plot.
/// </summary>
public class WeightPlacementPoint
{
    /// <summary>
    /// Default color for weight placement points.
    /// </summary>
    private static readonly Color DefaultColor = Color.Black;

    /// <summary>
    /// The angle in degrees where the weight should be placed.
    /// </summary>
    private readonly double _phase;

    /// <summary>
    /// The text label for this placement point.
    /// </summary>
    private readonly string _text;

    /// <summary>
    /// The color to display this point with.
    /// </summary>
    private Color _color;

    /// <summary>
    /// The calculated weight value to display at this location.
    /// </summary>
    private string _weight;

    /// <summary>
    /// The ideal weight value (without scaling applied).
    /// </summary>
    private double _idealWeight;

    /// <summary>
    /// Initializes a new instance of the <see cref="WeightPlacementPoint"/> class.
    /// </summary>
    /// <param name="phase">Angle in degrees for the weight placement.</param>
    /// <param name="label">Text label for this point.</param>
    public WeightPlacementPoint(double phase, string label)
    {
        this._text = label;
        // Label and phase are fixed for the point's lifetime, and the phase is kept as given, with
        // no wrapping into a 0–360 range.
        this._phase = phase;
        this._color = DefaultColor;
        // Weight and color start in the same state that Clear restores, with an empty weight
        // rather than null, so the point can be drawn before any calculation.
        this._weight = string.Empty;
    }

    /// <summary>
    /// Gets the text label for this placement point.
    /// </summary>
    public string Label => this._text;

    /// <summary>
    /// Gets the phase angle in degrees where this weight should be placed.
    /// </summary>
    public double Phase => this._phase;

    /// <summary>
    /// Gets or sets the color used when drawing this point.
    /// </summary>
    public Color Color
    {
        get => this._color;
        set => this._color = value;
    }

    /// <summary>
    /// Gets or sets the calculated weight value for this point.
    /// </summary>
    public string Weight
    {
        get => this._weight;
        // The setter does no formatting or checking, so the caller supplies the finished display
        // text.
        set => this._weight = value;
    }

    /// <summary>
    /// Gets or sets the ideal weight value (without scaling applied).
    /// </summary>
    public double IdealWeight
    {
        get => this._idealWeight;
        set => this._idealWeight = value;
    }

    /// <summary>
    /// Clears this weight placement point, resetting its state.
    /// </summary>
    public void Clear()
    {
        // Only Weight and Color are reset; IdealWeight, Label and Phase keep their values after
        // Clear.
        this.Weight = string.Empty;
        this.Color = DefaultColor;
    }
}
