using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;

/// <summary>
/// Binds a method to a target type, together with two associated names.
/// </summary>
internal sealed class MemberBinding : IEquatable<MemberBinding>
{
    private Type? targetType;
    private MethodInfo? method;
    private string? primaryName;
    private string? secondaryName;

    public MemberBinding()
    {
    }

    [SetsRequiredMembers]
    private MemberBinding(MemberBinding original)
    {
        targetType = original.targetType;
        method = original.method;
        primaryName = original.primaryName;
        secondaryName = original.secondaryName;
    }

    private Type OfType => typeof(MemberBinding);

    internal Type? GetTargetType() => targetType;

    internal void SetTargetType(Type? value) => targetType = value;

    internal MethodInfo? GetMethod() => method;

    internal void SetMethod(MethodInfo? value) => method = value;

    internal string? GetPrimaryName() => primaryName;

    internal void SetPrimaryName(string? value) => primaryName = value;

    internal string? GetSecondaryName() => secondaryName;

    internal void SetSecondaryName(string? value) => secondaryName = value;

    public override string ToString()
    {
        var text = new StringBuilder();

        text.Append(nameof(MemberBinding));
        text.Append(" { ");

        if (PrintMembers(text))
            text.Append(' ');

        text.Append('}');
        return text.ToString();
    }

    private bool PrintMembers(StringBuilder text)
    {
        return false;
    }

    public override bool Equals(object? other)
    {
        return Equals(other as MemberBinding);
    }

    public bool Equals(MemberBinding? other)
    {
        return ReferenceEquals(this, other)
            || (other is not null
                && OfType == other.OfType
                && targetType == other.targetType
                && method == other.method
                && primaryName == other.primaryName
                && secondaryName == other.secondaryName);
    }

    public override int GetHashCode() =>
        HashCode.Combine(OfType, targetType, method, primaryName, secondaryName);

    public static bool operator ==(MemberBinding? left, MemberBinding? right) => left?.Equals(right) ?? right is null;
    public static bool operator !=(MemberBinding? left, MemberBinding? right) => !(left == right);

    public MemberBinding Clone()
    {
        return new MemberBinding(this);
    }
}
