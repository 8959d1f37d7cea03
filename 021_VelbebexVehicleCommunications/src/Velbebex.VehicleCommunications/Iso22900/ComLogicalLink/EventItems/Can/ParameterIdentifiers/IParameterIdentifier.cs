using System;

namespace Velbebex.VehicleCommunications.Iso22900.Can.ParameterIdentifiers;

/// <summary>
/// A parameter identifier that has a data converter.
/// </summary>
/// <typeparam name="T">The type of data that the identifier represents.</typeparam>
public interface IParameterIdentifier<out T>
    : IParameterIdentifier
{
    /// <summary>
    /// The converter that converts the raw data to the parameter.
    /// </summary>
    SpanConverter<T> Converter { get; }
}

/// <summary>
/// Converts raw response data (net48's <see cref="Func{T, TResult}"/> cannot take a span).
/// </summary>
public delegate T SpanConverter<out T>(ReadOnlySpan<byte> data);
