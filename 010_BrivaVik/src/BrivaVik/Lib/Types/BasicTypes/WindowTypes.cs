namespace BrivaVik;

/// <summary>
/// Enumeration identifying transposing window function types.
/// </summary>
public enum WindowTypes
{
    /// <summary>
    /// Bartlett triangular transposing window function.
    /// </summary>
    Bartlett,

    /// <summary>
    /// A transposing window function defined by R. B. Blackman.
    /// </summary>
    Blackman,

    /// <summary>
    /// A transposing window function defined by P. A. Hamming.
    /// </summary>
    Hamming,

    /// <summary>
    /// Hann cosine transposing window function.
    /// </summary>
    Hann,

    /// <summary>
    /// Sine transposing window function.
    /// </summary>
    Sin,

    /// <summary>
    /// Sine Square (often misnamed Hann) transposing window function.
    /// </summary>
    SinSquare,

    /// <summary>
    /// Rectangular (no) transposing window function.
    /// </summary>
    Rectangular

}
