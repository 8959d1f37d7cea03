/*
 * Pairs a parameter short name with a boxed value and gives the pair value equality, hashing, text
 * and deconstruction; both properties stay settable after construction.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// A COM parameter.
/// </summary>
public struct ComParameter(string ShortName, object Value) : IEquatable<ComParameter>
{
	public string ShortName { get; set; } = ShortName;
	public object Value { get; set; } = Value;

	/// <summary>
	/// Each part is written only when non-null, and the comma only when both are, so ("P", 10)
	/// gives &lt;ShortName:P, Value:10&gt;, (null, 10) gives &lt;Value:10&gt;, and default gives
	/// &lt;&gt;.
	/// </summary>
	public override readonly string ToString()
	{
		var buffer = new StringBuilder();
		buffer.Append('<');
		bool append = false;
		if (ShortName is not null)
		{
			buffer.Append("ShortName:");
			buffer.Append(ShortName);
			append = true;
		}
		if (Value is not null)
		{
			if (append)
				buffer.Append(", ");
			buffer.Append("Value:");
			buffer.Append(Value);
		}
		buffer.Append('>');

		return buffer.ToString();
	}

	public static bool operator !=(ComParameter left, ComParameter right) => !(left == right);

	public static bool operator ==(ComParameter left, ComParameter right) => left.Equals(right);

	/// <summary>
	/// The default comparers hash null as zero, so a default parameter hashes to 0.
	/// </summary>
	public override readonly int GetHashCode() => EqualityComparer<string>.Default.GetHashCode(ShortName) * 3 + EqualityComparer<object>.Default.GetHashCode(Value);

	public override readonly bool Equals(object? obj) => obj is ComParameter comParameter && this.Equals(comParameter);

	/// <summary>
	/// Names compare ordinally and values through object.Equals, so boxed 5u equals another boxed
	/// 5u but not a boxed int 5.
	/// </summary>
	public readonly bool Equals(ComParameter other) => EqualityComparer<string>.Default.Equals(ShortName, other.ShortName) && EqualityComparer<object>.Default.Equals(Value, other.Value);

    /// <summary>
    /// Deconstructs the parameter into individual values.
    /// </summary>
    /// <param name="ShortName">The short name of the parameter.</param>
    /// <param name="Value">The value of the parameter.</param>
    public readonly void Deconstruct(out string ShortName, out object Value)
    {
        ShortName = this.ShortName;
        Value = this.Value;
    }
}
