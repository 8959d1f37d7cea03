/*
 * Wraps a string whose characters rise by one code point each, such as "abc" or "0123", checked on
 * construction and convertible implicitly from string. Because the characters are consecutive,
 * IndexOf computes a position arithmetically instead of scanning.
 */
namespace QuavoRix;

public readonly struct SequentialString
{
    private readonly string value;

    public SequentialString(string value)
    {
        ArgumentNullException.ThrowIfNull(value);

        if (!IsValid(value))
            throw new ArgumentException("Must be a string of sequential characters");

        this.value = value;
    }

    public int Length => value.Length;

    public char this[int index] => value[index];

    public static implicit operator SequentialString(string value) => new(value);

    public static bool operator ==(SequentialString left, SequentialString right) => left.Equals(right);

    public static bool operator !=(SequentialString left, SequentialString right) => left == right == false;

    public override bool Equals(object? obj)
    {
        if (obj is null)
            return false;

        // Check if obj is a string
        if (obj is string s)
            return s == value;

        if (obj is SequentialString str)
            return str.value == value;

        return false;
    }

    public override int GetHashCode() => value.GetHashCode();

    public override string ToString() => value;

    public int IndexOf(char value)
    {
        if (this.value.Length == 0)
            return -1;
            
        char first = this.value[0];
        // For "abc", 'c' gives 'c' - 'a' = 2; 'd' gives 3, which is not less than the length of 3,
        // so -1 is returned.
        int index = value - first;

        if (index < 0)
            return -1;

        if (index >= this.value.Length)
            return -1;

        return index;
    }

    private static bool IsValid(string text)
    {
        if (text.Length > 1)
        {
            char first = text[0];

            for (int i = 1; i < text.Length; i++)
            {
                // Position i must hold the first character plus i; "ace" fails at i = 1 because
                // 'c' - 'a' is 2. Strings of length 0 or 1 always pass.
                if (text[i] - first != i)
                    return false;
            }
        }

        return true;
    }
}
