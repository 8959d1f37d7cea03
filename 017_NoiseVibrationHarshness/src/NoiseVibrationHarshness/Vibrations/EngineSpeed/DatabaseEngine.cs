using System.Globalization;
using System.Text;
using System.Text.Json.Serialization;

namespace NoiseVibrationHarshness.Vibrations.EngineSpeed;

/// <summary>
///     Represents an engine definition together with its known vibrations.
/// </summary>
public record DatabaseEngine
{
    private static readonly NvhEnumLocalizationConverter TypeConverter = new(typeof(EngineConfiguration));

    /// <summary>
    ///     Gets the GUID of the engine.
    /// </summary>
    public required Guid Id { get; init; } = Guid.NewGuid();

    /// <summary>
    ///     Gets the engine display names.
    /// </summary>
    public required IReadOnlyDictionary<string, string> Name { get; init; }

    /// <summary>
    ///     Gets the engine configuration.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    [JsonPropertyName("configuration")]
    public required EngineConfiguration EngineConfiguration { get; init; }

    /// <summary>
    ///     Gets the number of cylinders.
    /// </summary>
    [JsonPropertyName("cylinders")]
    public required int CylinderCount { get; init; }

    /// <summary>
    ///     Gets the list of vibrations available for this engine.
    /// </summary>
    public required IReadOnlyDictionary<int, VibrationDescriptor[]> Vibrations { get; init; }

    /// <summary>
    ///     Gets the vibration info from the output of a frequency finder.
    /// </summary>
    /// <param name="order">The vibration order to get.</param>
    /// <returns>The description of the analysis result.</returns>
    public string GetVibrationForOrder(float order)
    {
        // Orders arrive in steps of 0.5 and are doubled into integer keys, truncating toward zero.
        // For example, 0.5 becomes 1, 2.5 becomes 5, and 1.74 becomes 3.
        int finderOrder = (int)(order * 2);

        // Falls back to "en" when no name exists for the UI culture. Name must therefore contain
        // "en", or the indexing below throws.
        string ietfLangTag = CultureInfo.CurrentUICulture.IetfLanguageTag;
        if (!Name.ContainsKey(ietfLangTag))
        {
            ietfLangTag = "en";
        }

        // Descriptors defined for this engine take precedence over the generic idle and firing
        // texts.
        if (Vibrations.ContainsKey(finderOrder))
        {
            StringBuilder output = new();
            foreach (VibrationDescriptor item in Vibrations[finderOrder])
            {
                // Description is a format string: {0} receives the descriptor name and {1} the
                // engine name. Every line, including the last, ends with '\n'.
                output.Append(string.Format(CultureInfo.CurrentCulture,
                        item.Description,
                        item.Name,
                        Name[ietfLangTag]))
                    .Append('\n');
            }

            return output.ToString();
        }

        if (finderOrder == 1)
        {
            string prefix = VibrationManager.Current.VibrationNames["IDLE"];
            return string.Format(CultureInfo.CurrentCulture,
                VibrationManager.Current.VibrationDescriptions["GENERIC_N01"], prefix, Name[ietfLangTag]);
        }

        // This matches the firing order, where the doubled order equals the cylinder count. For
        // example, a 4-cylinder engine at order 2.0 gives 4.
        if (finderOrder == CylinderCount)
        {
            string prefix = VibrationManager.Current.VibrationDescriptions["COMBUSTION_NXX"];
            string? configuration = (string?)TypeConverter.ConvertTo(EngineConfiguration, typeof(string));
            string? file = GetFiringVibrationName(finderOrder);

            // Cylinder counts with no mapped name fall through to "UNKNOWN".
            if (file != null)
            {
                return string.Format(CultureInfo.CurrentCulture, prefix, file, configuration);
            }
        }

        return VibrationManager.Current.VibrationDescriptions["UNKNOWN"];
    }

    /// <summary>
    ///     Gets a value indicating whether the vibration is enabled on a given engine.
    /// </summary>
    /// <param name="order">The vibration order to check.</param>
    /// <returns>A value indicating whether the vibration is enabled on the given engine.</returns>
    public bool IsVibrationEnabled(float order)
    {
        int finderOrder = (int)(order * 2);
        // Keys 1, 5 and the cylinder count are reported as enabled even when Vibrations has no
        // entry for them.
        if (!Equals(finderOrder, CylinderCount) && !Equals(finderOrder, 5) && !Equals(finderOrder, 1))
        {
            return Vibrations.ContainsKey(finderOrder);
        }

        return true;
    }

    /// <summary>
    ///     Gets the name of the firing vibration for a given frequency finder order.
    /// </summary>
    /// <param name="finderOrder">The frequency finder order.</param>
    /// <returns>The vibration name, or <c>null</c> if there is none for this order.</returns>
    private static string? GetFiringVibrationName(int finderOrder)
    {
        // Only the listed keys have a name; any other key returns null.
        return finderOrder switch
        {
            1 => VibrationManager.Current.VibrationNames["IDLE"],
            2 => VibrationManager.Current.VibrationNames["STARVE_REFUSION"],
            3 => VibrationManager.Current.VibrationNames["CYLINDER_BALANCE"],
            4 => VibrationManager.Current.VibrationNames["FUEL_USAGE"],
            5 => VibrationManager.Current.VibrationNames["KNOCKING"],
            6 => VibrationManager.Current.VibrationNames["GENERIC_XX"],
            8 => VibrationManager.Current.VibrationNames["GENERIC_XXX"],
            10 => VibrationManager.Current.VibrationNames["GENERIC_XXXX"],
            12 => VibrationManager.Current.VibrationNames["GENERIC_XXXXXX"],
            16 => VibrationManager.Current.VibrationNames["GENERIC_XXXXX"],
            _ => null
        };
    }
}
