/*
 * Wraps an int as a channel index, with implicit conversions both ways so it mixes freely with
 * ints; equality and hashing use the wrapped integer.
 */
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace MelnoZa.Common
{
	public readonly partial struct ScopeChannelIndex
	{
		private readonly int value;

		public ScopeChannelIndex(int value) => this.value = value;

		public static implicit operator int(ScopeChannelIndex value) => value.value;
		public static implicit operator ScopeChannelIndex(int value) => new ScopeChannelIndex(value);

		public static bool operator ==(ScopeChannelIndex obj1, ScopeChannelIndex obj2) => obj1.value == obj2.value;
		public static bool operator !=(ScopeChannelIndex obj1, ScopeChannelIndex obj2) => obj1.value != obj2.value;

		public override bool Equals([NotNullWhen(true)] object? obj)
		{
			if (obj is ScopeChannelIndex)
			{
				ScopeChannelIndex scIndex = (ScopeChannelIndex)obj;
				// scIndex converts implicitly to int, so the wrapped values are compared.
				return value.Equals(scIndex);
			}

			// A boxed int also matches, so new ScopeChannelIndex(3).Equals(3) is true.
			if (obj is int)
			{
				int index = (int)obj;
				return value.Equals(index);
			}

			return false;
		}

		public override int GetHashCode() => value.GetHashCode();
		public override string ToString() => value.ToString(CultureInfo.CurrentCulture);
	}
}
