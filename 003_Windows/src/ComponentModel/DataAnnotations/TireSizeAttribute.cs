using System.ComponentModel.DataAnnotations;
using System.Globalization;

namespace Velbebex.Windows.ComponentModel.DataAnnotations;

/// <summary>
/// Validates a tire size written as width/profile/rim (for example 205/55/16; a backslash also separates)
/// or as a diameter in inches followed by a quote (for example 26.5").
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
public sealed class TireSizeAttribute : ValidationAttribute
{
    private static readonly char[] SplitChars = ['\\', '/'];

    public TireSizeAttribute()
    {
        ErrorMessageResourceType = typeof(Properties.Resources);
        ErrorMessageResourceName = nameof(Properties.Resources.TireValidationError);
    }

    public override bool IsValid(object? value)
    {
        // An empty value is left to RequiredAttribute.
        if (value is null || value is string { Length: 0 })
            return true;

        if (value is not string text)
            return false;

        // Any quote selects the inch form. Trim removes quotes only at the ends, so 26.5" passes
        // and 26"5 fails. The invariant culture means a dot is the decimal mark.
        if (text.Contains('"'))
            return double.TryParse(text.Trim('"'), NumberStyles.Float, NumberFormatInfo.InvariantInfo, out var diameter) && diameter > 0;

        var parts = text.Split(SplitChars);

        // There must be exactly three parts, and the separators may be mixed. Width and profile
        // are integers; the rim may be fractional, as in 205/55/16.5. All three must be above
        // zero.
        return parts.Length == 3
            && int.TryParse(parts[0], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out var width) && width > 0
            && int.TryParse(parts[1], NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out var profile) && profile > 0
            && decimal.TryParse(parts[2], NumberStyles.Float, NumberFormatInfo.InvariantInfo, out var rim) && rim > 0;
    }
}
