/*
 * Numeric up-down control that shows its value between a text prefix and suffix. Before the base
 * class parses edited text, the affixes are stripped so only the number is parsed, and the text is
 * then rebuilt as prefix, value, suffix.
 */
using System.Windows.Forms;

internal sealed class AffixNumericUpDown : NumericUpDown
{
	private string _prefix;

	private string _suffix;

	public string GetPrefix()
	{
		return _prefix;
	}

	public void SetPrefix(string value)
	{
		_prefix = value;
	}

	public string GetSuffix()
	{
		return _suffix;
	}

	public void SetSuffix(string value)
	{
		_suffix = value;
	}

	protected override void ValidateEditText()
	{
		RemoveAffixesFromText();
		ParseEditText();
		UpdateEditText();
	}

	protected override void UpdateEditText()
	{
		if (UserEdit)
		{
			RemoveAffixesFromText();
			ParseEditText();
		}
		// Setting ChangingText marks the Text change as internal, so the control does not flag it
		// as a user edit.
		ChangingText = true;
		this.Text = $"{GetPrefix()}{this.Value}{GetSuffix()}";
	}

	private void RemoveAffixesFromText()
	{
		string original = this.Text ?? string.Empty;
		string text = original;
		string prefix = GetPrefix();
		string suffix = GetSuffix();
		if (!string.IsNullOrEmpty(prefix) && text.StartsWith(prefix, System.StringComparison.Ordinal))
		{
			text = text.Substring(prefix.Length);
		}
		if (!string.IsNullOrEmpty(suffix) && text.EndsWith(suffix, System.StringComparison.Ordinal))
		{
			text = text.Substring(0, text.Length - suffix.Length);
		}
		if (text != original)
		{
			ChangingText = true;
			this.Text = text;
		}
	}
}
