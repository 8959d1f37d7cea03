/*
 * A mutable record of a target type, a reflected method, an element name and a base name, with
 * value equality over all four. Setters change state in place, so an instance used as a dictionary
 * key or set member must not be changed afterward, because its hash code would shift. Clone copies
 * the four references into a new instance that can be edited independently.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;

/// <summary>
/// Binds a method to a target type, together with its element name and base type name.
/// </summary>
internal sealed class MemberBinding : IEquatable<MemberBinding>
{
    private Type? targetType;
    private MethodInfo? method;
    private string? elementName;
    private string? baseName;

    public MemberBinding()
    {
    }

    [SetsRequiredMembers]
    private MemberBinding(MemberBinding original)
    {
        targetType = original.targetType;
        method = original.method;
        elementName = original.elementName;
        baseName = original.baseName;
    }

    private Type OfType => typeof(MemberBinding);

    internal Type? GetTargetType() => targetType;

    internal void SetTargetType(Type? value) => targetType = value;

    internal MethodInfo? GetMethod() => method;

    internal void SetMethod(MethodInfo? value) => method = value;

    internal string? GetElementName() => elementName;

    internal void SetElementName(string? value) => elementName = value;

    internal string? GetBaseName() => baseName;

    internal void SetBaseName(string? value) => baseName = value;

    public override string ToString()
    {
        var text = new StringBuilder();

        text.Append(nameof(MemberBinding));
        text.Append(" { ");

        // PrintMembers returns false, so the output is always "MemberBinding { }" whatever the
        // fields hold.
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

    /// <summary>
    /// Reference equality short-circuits the check. Otherwise every field is compared, with Type
    /// and MethodInfo using their == operators and strings compared by value.
    /// </summary>
    public bool Equals(MemberBinding? other)
    {
        return ReferenceEquals(this, other)
            || (other is not null
                && OfType == other.OfType
                && targetType == other.targetType
                && method == other.method
                && elementName == other.elementName
                && baseName == other.baseName);
    }

    public override int GetHashCode() =>
        HashCode.Combine(OfType, targetType, method, elementName, baseName);

    /// <summary>
    /// A null left operand yields true only when the right is also null; otherwise the instance
    /// Equals treats a null right operand as unequal.
    /// </summary>
    public static bool operator ==(MemberBinding? left, MemberBinding? right) => left?.Equals(right) ?? right is null;
    public static bool operator !=(MemberBinding? left, MemberBinding? right) => !(left == right);

    public MemberBinding Clone()
    {
        return new MemberBinding(this);
    }
}
