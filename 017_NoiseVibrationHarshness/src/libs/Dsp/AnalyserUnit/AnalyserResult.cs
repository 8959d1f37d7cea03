/*
 * Holds one analysed vibration reading as an immutable value: a frequency, a scaled amplitude, a
 * name and a Vibration id. Equality compares all four members, and the == and != operators both go
 * through Equals, so every comparison path follows the same rule. ToString builds its text through
 * PrintMembers.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.AnalyserUnit;

public readonly struct VibrationResultSet : IEquatable<VibrationResultSet>
{
    public double Frequency { get; init; }

    public double ScaledAmplitude { get; init; }

    /// <summary>
    /// Name and Id are required, so every initializer must set both, while Frequency and
    /// ScaledAmplitude are left at 0 when omitted.
    /// </summary>
    public required string Name { get; init; }

    public required Vibration Id { get; init; }

    /// <inheritdoc />
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append(StringLookup.itb(69564));
        builder.Append(StringLookup.itb(69521));
        // PrintMembers appends the member list, and its return value decides whether the extra
        // character is written before the closing one.
        if (PrintMembers(builder))
        {
            builder.Append((char)ConstantProvider.ith(14));
        }

        builder.Append((char)ConstantProvider.ith(71));
        return builder.ToString();
    }

    private bool PrintMembers(StringBuilder builder)
    {
        builder.Append(StringLookup.itb(69525));
        // double.ToString() without arguments formats with the current culture, so the decimal
        // separator in the text depends on the machine.
        builder.Append(Frequency.ToString());
        builder.Append(StringLookup.itb(69487));
        builder.Append(ScaledAmplitude.ToString());
        builder.Append(StringLookup.itb(69469));
        builder.Append((object)Name);
        builder.Append(StringLookup.itb(69430));
        builder.Append((object)Id);
        return ConstantProvider.ith(1) != 0;
    }

    /// <inheritdoc />
    public static bool operator !=(VibrationResultSet left, VibrationResultSet right)
        => (left == right ? 1 : 0) == ConstantProvider.ith(0);

    /// <inheritdoc />
    public static bool operator ==(VibrationResultSet left, VibrationResultSet right)
#pragma warning disable S1698
        => left.Equals(right);
#pragma warning restore S1698

    /// <inheritdoc />
    public override int GetHashCode()
#pragma warning disable RS1024
        => (((EqualityComparer<double>.Default.GetHashCode(Frequency) * ConstantProvider.ith(3) +
              EqualityComparer<double>.Default.GetHashCode(ScaledAmplitude)) * ConstantProvider.ith(3) +
             EqualityComparer<string>.Default.GetHashCode(Name)) * ConstantProvider.ith(3) +
            EqualityComparer<Vibration>.Default.GetHashCode(Id));
#pragma warning restore RS1024

    /// <inheritdoc />
    public override bool Equals(object obj)
        => obj is VibrationResultSet other ? Equals(other) : ConstantProvider.ith(0) != 0;

    /// <inheritdoc />
    public bool Equals(VibrationResultSet other)
    {
        // Members are compared in declaration order and stop at the first mismatch, and
        // double.Equals treats NaN as equal to NaN, so two readings with NaN values still compare
        // equal.
        if (EqualityComparer<double>.Default.Equals(Frequency, other.Frequency) &&
            EqualityComparer<double>.Default.Equals(ScaledAmplitude, other.ScaledAmplitude) &&
            EqualityComparer<string>.Default.Equals(Name, other.Name))
        {
            // Id is compared only after the other three members have matched.
            return EqualityComparer<Vibration>.Default.Equals(Id, other.Id);
        }

        return ConstantProvider.ith(0) != 0;
    }
}
