/*
 * SignalWindow holds a sample index, a total count and two part sizes, and derives a remainder
 * from them. It provides value equality, hashing, cloning and deconstruction over those fields.
 * The remainder is computed once, in the public constructor, and is stored rather than
 * recalculated. Because of that, later setter calls can leave it out of step with the other three
 * counts.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

internal sealed class SignalWindow : IEquatable<SignalWindow>
{
    private short sampleIndex;
    private int totalCount;
    private int firstPart;
    private int secondPart;
    /// <summary>
    /// Readonly, so only the constructors assign it; no setter exists for it.
    /// </summary>
    private readonly int remainder;

    public SignalWindow(short sampleIndex, int totalCount, int firstPart, int secondPart)
    {
        this.sampleIndex = sampleIndex;
        this.totalCount = totalCount;
        this.firstPart = firstPart;
        this.secondPart = secondPart;
        // Example: totalCount 100, firstPart 30, secondPart 50 gives a remainder of 20. If the
        // parts add up to more than the total, the result is negative.
        this.remainder = totalCount - firstPart - secondPart;
    }

    protected Type ObjectType => typeof(SignalWindow);

    public short GetSampleIndex()
    {
        return this.sampleIndex;
    }

    public void SetSampleIndex(short sampleIndex)
    {
        this.sampleIndex = sampleIndex;
    }

    public int GetTotalCount()
    {
        return this.totalCount;
    }

    public void SetTotalCount(int totalCount)
    {
        this.totalCount = totalCount;
    }

    public int GetFirstPart()
    {
        return this.firstPart;
    }

    public void SetFirstPart(int firstPart)
    {
        this.firstPart = firstPart;
    }

    public int GetSecondPart()
    {
        return this.secondPart;
    }

    public void SetSecondPart(int secondPart)
    {
        // Like the other setters, this leaves remainder at the value computed when the object was
        // built.
        this.secondPart = secondPart;
    }

    public int GetRemainder()
    {
        return this.remainder;
    }

    public override string ToString()
    {
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append(nameof(SignalWindow));
        stringBuilder.Append(" { ");
        if (AppendFieldValues(stringBuilder)) stringBuilder.Append(" ");
        stringBuilder.Append("}");

        return stringBuilder.ToString();
    }

    protected bool AppendFieldValues(StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException if too little stack is left, rather than
        // letting a stack overflow occur.
        RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("SampleRate = ");
        builder.Append(this.GetSampleIndex().ToString());
        builder.Append(", ConfirmationCancelText = ");
        builder.Append(this.GetTotalCount().ToString());
        builder.Append(", ConfirmationOkText = ");
        builder.Append(this.GetFirstPart().ToString());
        builder.Append(", ConfirmationText = ");
        builder.Append(this.GetSecondPart().ToString());
        builder.Append(", Remainder = ");
        builder.Append(this.GetRemainder().ToString());
        return true;
    }

    public static bool operator !=(SignalWindow left, SignalWindow right)
    {
        return !(left == right);
    }

    public static bool operator ==(SignalWindow left, SignalWindow right)
    {
        // When the references match, including two nulls, the result is true. Otherwise a null
        // left operand gives false, and a non-null one defers to Equals.
        if (!ReferenceEquals(left, right))
        {
            return left is not null && left.Equals(right);
        }
        return true;
    }

    public override int GetHashCode()
    {
        // Each step multiplies by a fixed constant and adds the next field's hash. Overflow wraps
        // under default unchecked arithmetic, so large products do not throw.
        var hashCode = EqualityComparer<Type>.Default.GetHashCode(this.ObjectType);
        hashCode = (hashCode * -1521134295) + EqualityComparer<short>.Default.GetHashCode(this.sampleIndex);
        hashCode = (hashCode * -1521134295) + EqualityComparer<int>.Default.GetHashCode(this.totalCount);
        hashCode = (hashCode * -1521134295) + EqualityComparer<int>.Default.GetHashCode(this.firstPart);
        hashCode = (hashCode * -1521134295) + EqualityComparer<int>.Default.GetHashCode(this.secondPart);
        hashCode = (hashCode * -1521134295) + EqualityComparer<int>.Default.GetHashCode(this.remainder);
        return hashCode;
    }

    public override bool Equals(object obj)
    {
        return this.Equals(obj as SignalWindow);
    }

    public bool Equals(SignalWindow other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }
        else if (other is null)
        {
            return false;
        }
        else if (this.ObjectType != other.ObjectType)
        {
            return false;
        }
        else if (!EqualityComparer<short>.Default.Equals(this.sampleIndex, other.sampleIndex))
        {
            return false;
        }
        else if (!EqualityComparer<int>.Default.Equals(this.totalCount, other.totalCount))
        {
            return false;
        }
        else if (!EqualityComparer<int>.Default.Equals(this.firstPart, other.firstPart))
        {
            return false;
        }
        else if (!EqualityComparer<int>.Default.Equals(this.secondPart, other.secondPart))
        {
            return false;
        }
        else
        {
            return EqualityComparer<int>.Default.Equals(this.remainder, other.remainder);
        }
    }

    public SignalWindow Clone()
    {
        return new SignalWindow(this);
    }

    /// <summary>
    /// Copies the stored remainder as it is instead of recomputing it, so a clone matches its
    /// source even after setter changes.
    /// </summary>
    protected SignalWindow(SignalWindow original)
    {
        this.sampleIndex = original.sampleIndex;
        this.totalCount = original.totalCount;
        this.firstPart = original.firstPart;
        this.secondPart = original.secondPart;
        this.remainder = original.remainder;
    }

    /// <summary>
    /// Remainder is not among the outputs; callers must call GetRemainder to get it.
    /// </summary>
    public void Deconstruct(out short sampleIndex, out int totalCount, out int firstPart, out int secondPart)
    {
        sampleIndex = GetSampleIndex();
        totalCount = GetTotalCount();
        firstPart = GetFirstPart();
        secondPart = GetSecondPart();
    }
}
