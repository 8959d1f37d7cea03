/*
 * Builds labels from a prefix, a counter padded to a set width, and a suffix. The counter moves
 * from start by step until it equals limit. Create sets the prefix and zeroes the counter and
 * active flag. ResetCounter returns the counter to start, and Advance reports whether another step
 * was taken.
 */
using System.Globalization;
using System.Text;

internal sealed class SequenceGenerator
{
	private string prefix = string.Empty;
	private string suffix = string.Empty;
	private int start;
	private int limit;
	private int padWidth;
	private int step = 1;
	private int counter;
	private bool active;

	public SequenceGenerator()
	{
	}

	public string GetPrefix()
	{
		return prefix;
	}

	public void SetPrefix(string value)
	{
		prefix = value;
	}

	public string GetSuffix()
	{
		return suffix;
	}

	public void SetSuffix(string value)
	{
		suffix = value;
	}

	public int GetStart()
	{
		return start;
	}

	public void SetStart(int value)
	{
		start = value;
	}

	public int GetLimit()
	{
		return limit;
	}

	public void SetLimit(int value)
	{
		limit = value;
	}

	public int GetPadWidth()
	{
		return padWidth;
	}

	public void SetPadWidth(int value)
	{
		padWidth = value;
	}

	public int GetStep()
	{
		return step;
	}

	public void SetStep(int value)
	{
		step = value;
	}

	public int GetCounter()
	{
		return counter;
	}

	public void SetCounter(int value)
	{
		counter = value;
	}

	public string FormatCounter()
	{
		string result = string.Empty;
		// A width of zero or less omits the counter, so BuildLabel returns just prefix plus
		// suffix.
		if (GetPadWidth() <= 0)
		{
			return result;
		}

		int value = GetCounter();
		result = value.ToString(StringTable.Lookup(31085), CultureInfo.InvariantCulture);
		// PadLeft only lengthens shorter text; a formatted counter already at or over the width is
		// kept whole.
		result = result.PadLeft(GetPadWidth(), (char)IntTable.bai(49));
		return result;
	}

	public string BuildLabel()
	{
		string formattedCounter = FormatCounter();
		// Capacity is the exact final length, so the builder does not grow while appending.
		var sb = new StringBuilder(GetPrefix().Length + formattedCounter.Length + GetSuffix().Length);
		sb.Append(GetPrefix()).Append(formattedCounter).Append(GetSuffix());
		return sb.ToString();
	}

	public bool GetActive()
	{
		return active;
	}

	public void SetActive(bool value)
	{
		active = value;
	}

	public static SequenceGenerator Create(string prefix)
	{
		SequenceGenerator generator = new SequenceGenerator();
		generator.SetPrefix(prefix);
		// The counter is zeroed here rather than set to start, so call ResetCounter after SetStart
		// to begin from a non-zero start.
		generator.SetCounter(0);
		generator.SetActive(false);
		return generator;
	}

	public void ResetCounter()
	{
		SetCounter(GetStart());
	}

	public bool Advance()
	{
		// Stops only on exact equality. With start 0, step 2 and limit 4, the counter goes 0, 2, 4
		// and the next call returns false. With limit 5 the counter never equals it and keeps
		// advancing.
		if (GetCounter() == GetLimit())
		{
			return false;
		}

		SetCounter(GetCounter() + GetStep());
		return true;
	}
}
