using System;

namespace BrivaVik;

/// <summary>
/// Interface for input-agnostic complex numbers.
/// </summary>
public interface IComplex : IComparable, ICloneable
{
    /// <summary>
    /// Gets or sets the value of the real component.
    /// </summary>
    object Re { get; set; }

    /// <summary>
    /// Gets or sets the value of the imaginary component.
    /// </summary>
    object Im { get; set; }
}

/// <summary>
/// Interface for concretely typed complex numbers.
/// </summary>
/// <typeparam name="T"></typeparam>
public interface IComplex<T> : IComplex
{
    /// <summary>
    /// Value of the real component.
    /// </summary>
    new T Re { get; set; }

    /// <summary>
    /// Value of the imaginary component.
    /// </summary>
    new T Im { get; set; }

    /// <summary>
    /// Gets the modulus (magnitude) of this complex number.
    /// </summary>
    /// <returns></returns>
    T GetModulus();

    /// <summary>
    /// Gets the modulus squared of this complex number.
    /// </summary>
    /// <returns></returns>
    T GetModulusSquared();

    /// <summary>
    /// Gets the argument (angle) of this complex number.
    /// </summary>
    /// <returns></returns>
    T GetArgument();
}
