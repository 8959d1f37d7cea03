using System.Text.RegularExpressions;
using Velbebex.Automotive.OBD.J2534.WwhObd;
using Velbebex.Numerics;

namespace Velbebex.Automotive.OBD.Commands;

public static partial class ObdiiCustomPidCreator
{
    /// <summary>
    /// Assumes 122 = 0x7A -> 7A unlike Parser which assumes 122 = 122 dec
    /// </summary>
    /// <param name="pidInHexForm"> 
    ///     Represented as hexadecimal string.
    /// </param>
    /// <param name="pidRange"> 
    ///     The pid range.
    /// </param>
    /// <returns> 
    ///     True iff the hex -> dec conversion succeeds and returns a number inside the given <see cref="BasePidRange">BasePidRange</see>.
    /// </returns>
    public static bool ValidateHexPidString(string pidInHexForm, IPidRange pidRange)
    {
        // HexNumber style rejects a "0x" prefix, so "0x7A" fails while "7A" parses to 122. Empty,
        // non-hex or out-of-int-range text returns false rather than throwing.
        if (int.TryParse(pidInHexForm, System.Globalization.NumberStyles.HexNumber,
                System.Globalization.CultureInfo.InvariantCulture, out var pid))
        {
            return pidRange.Contains(pid);
        }
        else
        {
            return false;
        }
    }
    
    public static ObdiiCustom CreateCustomPid(string pid, string description, string formula, string units)
        => new ObdiiCustom(ParsePid(pid), ParseFormula(formula), description, units);

    /// <summary>
    /// Removes all whitespace and upper-cases every single-letter variable of the formula.
    ///     Ex: 'a / 2' becomes 'A/2'
    /// </summary>
    public static string ParseFormula(string formula)
    {
        var processedFormula = QuavoRix.StringTools.RemoveWhitespace(formula);
        System.Text.StringBuilder sb = new(processedFormula);
        
        // \w+ also matches digits and underscores. Only one-character words are changed, so
        // "a*b+ab" becomes "A*B+ab". Multi-letter names keep their case, and single digits pass
        // through ToUpper unchanged.
        foreach (System.Text.RegularExpressions.Match match in WordFinder().Matches(processedFormula))
        {
            string matchValue = match.Value;
            
            if (matchValue.Length != 1)
            {
                continue;
            }
            
            char toModify = matchValue.ToUpper(System.Globalization.CultureInfo.InvariantCulture)[0];
            
            // The match indices refer to the whitespace-free string, which has the same length as
            // sb. That is why the regex must run on processedFormula and not on the raw formula.
            sb[match.Index] = toModify;
        }

        return sb.ToString();
    }

    /// <summary>
    /// Simulates an ECU returning data.
    /// </summary>
    /// <param name="obdiiCustom"></param>
    ///     Garbage values may be returned from parameterized formulas.
    public static void TestReceive(ObdiiCustom obdiiCustom)
    {
        // The length is fixed at 33 bytes whatever the formula reads, so the result only exercises
        // the formula and is not meaningful data.
        var canData = ObdiiHelpers.GenerateRandomlyFilledByteArray(33);
        obdiiCustom.InterpretRawResponseData(canData);
    }

    /// <param name="pid"> Decimal based. </param>
    public static bool ValidatePidSize(string pid) => pid.Length is >= 1 and <= 2;

    public static bool ValidateDescriptionSize(string description) => description.Length > 0;

    public static bool ValidateFormulaSize(string formula) => formula.Length > 0;

    public static bool PidExistsInIgnoreList(string text)
    {
        // Unlike ValidateHexPidString, this throws on empty or non-hex text, so validate the text
        // before calling it.
        int pid = int.Parse(text, System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture);
        return BasePidRange.IgnoreList.Contains(pid);
    }

    /// <summary>
    /// Throws on text above "FF" or on non-hex input. A length limit of two hex digits keeps the
    /// value within byte range.
    /// </summary>
    private static byte ParsePid(string text)
        => byte.Parse(text, System.Globalization.NumberStyles.HexNumber,
            System.Globalization.CultureInfo.InvariantCulture);

    [GeneratedRegex(@"\w+")]
    private static partial Regex WordFinder();
}
