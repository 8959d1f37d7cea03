/*
 * Immutable pairing of an array index with the value found there, compared by value on both parts.
 * Equality and hashing use the default comparer for T, so two pairs match only when index and
 * value both compare equal.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Velbebex.Collections.Generic.SparseArrayTools;

public readonly struct ArrayIndexAndValue<T> : IEquatable<ArrayIndexAndValue<T>>
{
    public ArrayIndexAndValue(int Index, T Value)
    {
        this.Value = Value;
        this.Index = Index;
    }

    public T Value { get; }
    public int Index { get; }

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.Append("(Index: ");
        sb.Append(Index.ToString());
        sb.Append(", Value: ");
        // A null Value binds to Append(object) and adds nothing, giving "(Index: 3, Value: )".
        sb.Append(Value);
        sb.Append(")");
        return sb.ToString();
    }

    /// <summary>
    /// Defined through == so both operators always agree with Equals.
    /// </summary>
    public static bool operator != (ArrayIndexAndValue<T> left, ArrayIndexAndValue<T> right) => (left == right) is false;
    public static bool operator == (ArrayIndexAndValue<T> left, ArrayIndexAndValue<T> right) => left.Equals(right);

    /// <summary>
    /// Value hash 2 and index 5 combine to 2 * 397 + 5 = 803.
    /// </summary>
    public override int GetHashCode() => EqualityComparer<T>.Default.GetHashCode(Value) * 397 + EqualityComparer<int>.Default.GetHashCode(Index);
    public override bool Equals(object? obj) => obj is ArrayIndexAndValue<T> other && Equals(other);
    public bool Equals(ArrayIndexAndValue<T> other) => EqualityComparer<T>.Default.Equals(Value, other.Value) && EqualityComparer<int>.Default.Equals(Index, other.Index);

    /// <summary>
    /// Yields index first, matching the constructor, so `var (i, v) = pair` reads naturally.
    /// </summary>
    public void Deconstruct(out int Index, out T Value)
    {
        Index = this.Index;
        Value = this.Value;
    }
}
