namespace BrivaVik;

/// <summary>
/// User defined generic calculator interface.
/// </summary>
/// <typeparam name="T">The definition of T.</typeparam>
public interface ICalculator<T>
{
    /// <summary>
    /// Adds n1 to n0.
    /// </summary>
    /// <param name="n0">The n0.</param>
    /// <param name="n1">The n1.</param>
    /// <returns>A T.</returns>
    T Add(T n0, T n1);

    /// <summary>
    /// Subtracts the given n0.
    /// </summary>
    /// <param name="n0">Input value 0.</param>
    /// <param name="n1">Input value 1..</param>
    /// <returns>A T.</returns>
    T Subtract(T n0, T n1);

    /// <summary>
    /// Multiplies the given n0.
    /// </summary>
    /// <param name="n0">Input value 0.</param>
    /// <param name="n1">Input value 1..</param>
    /// <returns>A T.</returns>
    T Multiply(T n0, T n1);

    /// <summary>
    /// Divides the given n0.
    /// </summary>
    /// <param name="n0">Input value 0.</param>
    /// <param name="n1">Input value 1..</param>
    /// <returns>A T.</returns>
    T Divide(T n0, T n1);
}
