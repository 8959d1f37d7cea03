/*
 * Works out where to place a pair of balancing weights and turns those positions into display
 * text. SetTrialAngle and SetCalibrationVector both clear the list, get two phases from the static
 * SetCalibrationVector, and store them as trial-coloured or calibration-coloured points.
 * GetTrialWeightText and SetupText build strings from resource formats. FormatAngle labels each
 * phase in the configured angle unit. The Weights list is the shared state, so text methods read
 * whatever the last setter stored.
 */
using Velbebex.Automotive.DSP;

using PropshaftBalancing.Config.Interfaces;

using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;


namespace PropshaftBalancing.WeightPlacement;

public class JubileeWeightPlacement : FreePlacementBase, IWeightPlacement
{
  public const double MinimumWeightToSplit = 0.1;

  #region CompositeFormats

  private static readonly string SingleTrialWeightFormat = (Properties.Resources.JubileeSingleTrialWeightFormat);

  private static readonly string DualTrialWeightFormat = (Properties.Resources.JubileeDualTrialWeightFormat);

  private static readonly string SetupDegreesFormat = (Properties.Resources.JubileeSetupDegreesFormat);

  private static readonly string SetupOtherUnitFormat = (Properties.Resources.JubileeSetupOtherUnitFormat);

  #endregion

  /// <summary>
  /// Holds the placement points. It is never null after construction, but it is empty after Reset
  /// or RemoveTrial.
  /// </summary>
  private List<WeightPlacementPoint> weights;

  /// <summary>
  /// Initializes a new instance of the <see cref="JubileeWeightPlacement"/> class.
  /// </summary>
  /// <param name="config">The configuration.</param>
  public JubileeWeightPlacement(IBalanceConfig config)
    : base(config)
  {
    this.Reset();
  }

  /// <summary>
  /// Gets the weights.
  /// </summary>
  /// <value>The weights.</value>
  public List<WeightPlacementPoint> Weights
  {
    get => this.weights;
    private set => this.weights = value;
  }

  /// <summary>
  /// Gets the weight parameter.
  /// </summary>
  /// <value>The weight parameter.</value>
  public string WeightPlacementDescription => GetTrialWeightText();

  /// <summary>
  /// Gets the setup text.
  /// </summary>
  /// <value>The setup text.</value>
  public string SetupText
  {
    get
    {
      var _result = new StringBuilder();
      _result.Append(Properties.Resources.JubileeSetupText);
      // Chooses the degrees format or the other-unit format from Config.AngleUnit, and fills
      // either one with the same FormatAngle output.
      _result.Append(this.Config.AngleUnit == ImbalanceAngleUnit.Degrees ? string.Format(CultureInfo.CurrentCulture, format: SetupDegreesFormat, this.FormatAngle(ax.anf(19))) : string.Format(CultureInfo.CurrentCulture, format: SetupOtherUnitFormat, this.FormatAngle(ax.anf(19))));
      return _result.ToString();
    }
  }

  /// <summary>
  /// Returns two phases placed symmetrically about the vector's phase. The offset is the arc-cosine
  /// of the ratio of the magnitude to the scaled trial weight. For example, a ratio of 0.5 gives an
  /// offset of about 1.047 rad, so phase 1.0 yields about (-0.047, 2.047). A null vector or a
  /// vector below the magnitude threshold returns a fixed fallback pair instead.
  /// </summary>
  public static Tuple<double, double> SetCalibrationVector(Vector vector, double trialWeight)
  {
    if (vector != null)
    {
      if (vector.Magnitude < ax.anf(20))
      {
        return new Tuple<double, double>(item1: ax.anf(6), item2: ax.anf(19));
      }

      var w = vector.Magnitude / (ax.anf(18) * trialWeight);
      // When the ratio reaches the limit, a fixed offset is used instead of the arc-cosine.
      var x = w >= ax.anf(15) ? ax.anf(6) : Math.Acos(d: w);
      return new Tuple<double, double>(item1: vector.Phase - x, item2: vector.Phase + x);
    }

    return new Tuple<double, double>(item1: ax.anf(6), item2: ax.anf(19));
  }

  /// <summary>
  /// Rounds to nearest10.
  /// </summary>
  /// <param name="phase">The phase.</param>
  /// <returns>System.Double.</returns>
  public static double RoundToNearest10(double phase) => ax.anf(3) * Math.Round(value: phase / ax.anf(3), mode: (MidpointRounding)ax.anb(1));

  /// <summary>
  /// Resets this instance.
  /// </summary>
  public void Reset() => this.Weights = [];

  public double SetTrialAngle(double trialAngle)
  {
    this.Reset();
    // The magnitude uses the same factor that the static method divides by, so the ratio there is
    // exactly 1 for a nonzero trial weight.
    var vector = SetCalibrationVector(vector: Vector.PolarVector(angle: trialAngle, magnitude: this.Config.TrialWeight * ax.anf(18)), trialWeight: this.Config.TrialWeight);
    this.Weights =
    [
      new WeightPlacementPoint(phase: vector.Item1, label: this.FormatAngle(vector.Item1))
      {
        Color = TrialWeightColor
      },
      new WeightPlacementPoint(phase: vector.Item2, label: this.FormatAngle(vector.Item2))
      {
        Color = TrialWeightColor
      }
    ];
    // Returns the input angle unchanged. The computed phases are only stored in Weights.
    return trialAngle;
  }

  /// <summary>
  /// Gets the trial weight text.
  /// </summary>
  /// <returns>System.String.</returns>
  public string GetTrialWeightText()
  {
    // Indexes the list directly, so it throws if Weights is empty. Two labels that format
    // identically collapse into the single-weight text.
    if (!string.Equals(a: this.Weights[index: ax.anb(0)].Label, b: this.Weights[index: ax.anb(1)].Label, comparisonType: (StringComparison)ax.anb(18)))
    {
      return string.Format(CultureInfo.CurrentCulture, format: DualTrialWeightFormat, arg0: this.Weights[index: ax.anb(0)].Label, arg1: this.Weights[index: ax.anb(1)].Label);
    }

    return string.Format(CultureInfo.CurrentCulture, format: SingleTrialWeightFormat, arg0: this.Weights[index: ax.anb(0)].Label);
  }

  public string GetRemoveTrialWeightText() => string.Empty;

  /// <summary>
  /// Removes the trial weight.
  /// </summary>
  public void RemoveTrial() => this.Reset();

  /// <summary>
  /// Sets the calibration weight.
  /// </summary>
  /// <param name="vector">The vector.</param>
  public void SetCalibrationVector(Vector vector)
  {
    this.Reset();
    // A null or tiny vector yields the fallback pair rather than throwing.
    var tuple = SetCalibrationVector(vector: vector, trialWeight: this.Config.TrialWeight);
    this.Weights =
    [
      new WeightPlacementPoint(phase: tuple.Item1, label: this.FormatAngle(tuple.Item1))
      {
        Color = CalibrationWeightColor
      },
      new WeightPlacementPoint(phase: tuple.Item2, label: this.FormatAngle(tuple.Item2))
      {
        Color = CalibrationWeightColor
      }
    ];
  }

  private string FormatAngle(double angle)
  {
    // Converts radians to degrees, applies the base Scale, and then rounds with RoundToNearest10.
    var weight = RoundToNearest10(Scale(ProcessingFunctions.RadianToDegree(angle)));
    // Appends the degree short name only when AngleUnit is Degrees. Any other unit uses a
    // different resource suffix.
    var str = this.Config.AngleUnit == ImbalanceAngleUnit.Degrees ? MelnoZa.Common.Properties.Resources.Units_Degrees_ShortName : au.amv(34002);
    return weight.ToString(au.amv(33999), CultureInfo.CurrentCulture) + str;
  }
}
