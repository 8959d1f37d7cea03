/*
 * Fixed false and true values, as 0 and 1, in int, long, float, double and char form.
 */
namespace Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices;

public static class BooleanConstants
{
    public const int FalseAsInt = 0;
    public const int TrueAsInt = 1;

    public const long FalseAsInt64 = 0L;
    public const long TrueAsInt64 = 1L;

    public const float FalseAsSingle = 0F;
    public const float TrueAsSingle = 1F;

    public const double FalseAsDouble = 0D;
    public const double TrueAsDouble = 1D;

    /// <summary>
    /// The char pair holds the digit characters '0' and '1', whose codes are 48 and 49, not the
    /// values 0 and 1.
    /// </summary>
    public const char FalseAsChar = '0';
    public const char TrueAsChar = '1';
}
