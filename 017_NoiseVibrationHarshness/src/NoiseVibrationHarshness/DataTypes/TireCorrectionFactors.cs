using System.Xml;
using System.Xml.Serialization;
using Velbebex.Common;

namespace NoiseVibrationHarshness.DataTypes;

/// <summary>
/// This class provides a lookup mechanism for getting the tire correction factors
/// based on the tire size.
/// </summary>
public class TireCorrectionFactorsLookup
{
    private readonly double defaultTireCorrectionFactor;
    private bool isEnabled;
    private readonly IList<TyreCorrection> correctionLookup;

    /// <summary>
    /// Initializes a new instance of the <see cref="TireCorrectionFactorsLookup"/> class.
    /// </summary>
    /// <param name="defaultTireCorrectionFactor">The default tire correction factor.</param>
    public TireCorrectionFactorsLookup(double defaultTireCorrectionFactor)
    {
        // Stays empty unless the resource loads, so every lookup then falls back to the default
        // factor.
        correctionLookup = new List<TyreCorrection>();
        IsEnabled = false;
        this.defaultTireCorrectionFactor = defaultTireCorrectionFactor;

        // load the correction factors from the resource file
        try
        {
            using var tireCorrectionFactorsStream = AppResources.GetResourceStream("tireCorrectionFactors.xml", true);
            if (tireCorrectionFactorsStream != null)
            {
                using var reader = XmlReader.Create(tireCorrectionFactorsStream);
                // A null deserialization result becomes an empty list, leaving IsEnabled true with
                // no factors. Malformed XML throws out of the constructor, since only
                // ArgumentException is caught.
                correctionLookup = (new XmlSerializer(typeof(List<TyreCorrection>)).Deserialize(reader) as List<TyreCorrection>) ?? new List<TyreCorrection>();

                // Reached only once the stream has opened and deserialized.
                IsEnabled = true;
            }
        }
        catch (ArgumentException)
        {
            // the resource couldn't be found, so we'll just use the default value for all calculations
        }
    }

    /// <summary>
    /// Gets a value indicating whether the correction factors are available.
    /// </summary>
    /// <value><c>true</c> if the correction lookup factors are available; otherwise, <c>false</c>.</value>
    public bool IsEnabled
    {
        get => isEnabled;
        private set => isEnabled = value;
    }

    /// <summary>
    /// Gets the correction lookup.
    /// </summary>
    /// <returns>
    /// A list of all of the correction factors.
    /// </returns>
    private IList<TyreCorrection> CorrectionLookup => correctionLookup;

    /// <summary>
    /// Gets the tire correction value to apply
    /// </summary>
    /// <param name="tireSize">Size of the tire.</param>
    /// <returns>
    /// The tire correction value, or the default correction factor if the given tire size has no correction value
    /// </returns>
    public double GetTireCorrectionValue(string tireSize)
    {
        // Exact, case-sensitive match. With duplicate sizes the first entry in the file wins, and
        // an unknown size yields the default factor.
        var val = CorrectionLookup.FirstOrDefault(a => a.TyreSize == tireSize);
        return val?.Value ?? defaultTireCorrectionFactor;
    }
}
