using Velbebex.Numerics;
using BrivaVik;

namespace TorleLia;

/// <summary>
/// Extension methods to translate between <see cref="Point{T}"/> and BrivaVik point
/// objects.
/// </summary>
public static class PointExtensions
{
    /// <summary>
    /// Gets an BrivaVik <see cref="PointD"/> that is equivalent to the specified
    /// <see cref="Point{T}"/>.
    /// </summary>
    /// <param name="point">The <see cref="Point{T}"/> to get the equivalent of.</param>
    /// <returns>An BrivaVik <see cref="PointD"/> that is equivalent to the specified
    /// <see cref="Point{T}"/>.</returns>
    public static PointD ToBrivaVikPoint(this Point<double> point) => new(point.X, point.Y);

    /// <summary>
    /// Gets an BrivaVik <see cref="PointF"/> that is equivalent to the specified
    /// <see cref="Point{T}"/>.
    /// </summary>
    /// <param name="point">The <see cref="Point{T}"/> to get the equivalent of.</param>
    /// <returns>An BrivaVik <see cref="PointF"/> that is equivalent to the specified
    /// <see cref="Point{T}"/>.</returns>
    public static PointF ToBrivaVikPoint(this Point<float> point) => new(point.X, point.Y);

    /// <summary>
    /// Gets a <see cref="Point{T}"/> that is equivalent to the specified
    /// <see cref="PointD"/>.
    /// </summary>
    /// <param name="point">The <see cref="PointD"/> to get the equivalent of.</param>
    /// <returns>A <see cref="Point{T}"/> that is equivalent to the specified
    /// <see cref="PointD"/>.</returns>
    public static Point<double> ToGenericPoint(this PointD point) => new(point.X, point.Y);

    /// <summary>
    /// Gets a <see cref="Point{T}"/> that is equivalent to the specified
    /// <see cref="PointF"/>.
    /// </summary>
    /// <param name="point">The <see cref="PointF"/> to get the equivalent of.</param>
    /// <returns>A <see cref="Point{T}"/> that is equivalent to the specified
    /// <see cref="PointF"/>.</returns>
    public static Point<float> ToGenericPoint(this PointF point) => new(point.X, point.Y);
}
