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
		ParseEditText();
		UpdateEditText();
	}

	protected override void UpdateEditText()
	{
		if (UserEdit)
		{
			ParseEditText();
		}
		ChangingText = true;
		((Control)this).Text = $"{GetPrefix()}{((NumericUpDown)this).Value}{GetSuffix()}";
	}
}
