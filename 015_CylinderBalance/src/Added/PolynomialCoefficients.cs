/// <summary>
/// Coefficients (highest power first) of the curve that maps a normalised cylinder event to its contribution.
/// </summary>
internal static class PolynomialCoefficients
{
    /// <summary>
    /// Highest power first: {1, 0} gives 1·x + 0, so contribution equals x.
    /// </summary>
    public static readonly double[] Contribution = { 1.0, 0.0 };
}
