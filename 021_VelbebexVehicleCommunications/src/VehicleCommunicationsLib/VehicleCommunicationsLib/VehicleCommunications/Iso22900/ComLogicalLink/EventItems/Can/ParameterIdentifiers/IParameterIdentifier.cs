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
    Func<ReadOnlySpan<byte>, T> Converter { get; }
}
