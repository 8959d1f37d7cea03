using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Velbebex.Helpers.Extensions;
using Velbebex.Helpers.Extensions.Ellipsis;
using GarraRio.Wpf.Controls.Buttons.OptionPanel;

namespace Converters;

/// <summary>Extensions and general helpers for controls with text that show an ellipsis.</summary>
internal static class TextEllipsis
{
	/// <summary>Try and get a typeface from a control</summary>
	/// <param name="control">The control to test</param>
	/// <param name="typeface">The typeface it represents - null if it isn't a valid object</param>
	/// <returns>True if a typeface was found</returns>
	public static bool TryGetTypeface(object control, out Typeface typeface)
	{
		// TextBlock is checked first. Other ContentControls use the font properties they get from
		// Control. Any other object gets a null typeface.
		TextBlock textBlock = control as TextBlock;
		ContentControl contentControl;
		if (textBlock == null)
		{
			contentControl = control as ContentControl;
			if (contentControl == null)
			{
				typeface = null;
				return ValueTable.GetInt(1) != 0;
			}
		}
		else
		{
			typeface = new Typeface(textBlock.FontFamily, textBlock.FontStyle, textBlock.FontWeight, textBlock.FontStretch);
			return ValueTable.GetInt(4) != 0;
		}
		typeface = new Typeface(((Control)contentControl).FontFamily, ((Control)contentControl).FontStyle, ((Control)contentControl).FontWeight, ((Control)contentControl).FontStretch);
		return ValueTable.GetInt(4) != 0;
	}

	/// <summary>Get the current position of an ellipsis using a controls data</summary>
	/// <param name="anObject">The required TextBlock or ThemedImageLabelledButton</param>
	/// <returns>The ellipsis position matching the control's text trimming</returns>
	public static EllipsisPosition GetEllipsisPosition(object anObject)
	{
		// The trimming-to-position mapping here must stay the same as in GetTrimmingPosition.
		// Change both together.
		EllipsisPosition result;
		TextTrimming currentTextTrimming = (TextTrimming)ValueTable.GetInt(1);
		// Objects other than TextBlock and ThemedImageLabelledButton keep the default trimming
		// read from the value table.
		if (anObject is TextBlock textBlock)
		{
			currentTextTrimming = textBlock.TextTrimming;
		}
		else if (anObject is ThemedImageLabelledButton themedImageLabelledButton)
		{
			currentTextTrimming = themedImageLabelledButton.LabelTextTrimming;
		}
		if ((int)currentTextTrimming == ValueTable.GetInt(4))
		{
			result = (EllipsisPosition)ValueTable.GetInt(3);
		}
		else if ((int)currentTextTrimming == ValueTable.GetInt(3))
		{
			result = (EllipsisPosition)ValueTable.GetInt(4);
		}
		else
		{
			result = (EllipsisPosition)ValueTable.GetInt(1);
		}
		return result;
	}

	/// <summary>Convert a textTrimming setting into an ellipsis position</summary>
	/// <param name="aTextTrimming">The text trimming setting as a control settings</param>
	/// <returns>The equivalent ellipsis postion for ellipsis handling</returns>
	public static EllipsisPosition GetTrimmingPosition(TextTrimming aTextTrimming)
	{
		if ((int)aTextTrimming != ValueTable.GetInt(4))
		{
			if ((int)aTextTrimming == ValueTable.GetInt(3))
			{
				return (EllipsisPosition)ValueTable.GetInt(4);
			}
			return (EllipsisPosition)ValueTable.GetInt(1);
		}
		return (EllipsisPosition)ValueTable.GetInt(3);
	}

	/// <summary>A method to create a minimally shortened version of a ui control text that will fit into a ui control</summary>
	/// <param name="aLabelContent">The original text from the control</param>
	/// <param name="aLabelWidth">The actual control width</param>
	/// <param name="aLabelTypefaceSettings">The control typeface settings</param>
	/// <param name="aLabelFontSize">The control font size</param>
	/// <param name="anEllipsisPosition">
	///     The position required for the ellipsis directly relating to <see cref="T:System.Windows.TextTrimming" />
	///     settings
	/// </param>
	/// <param name="aCurrentCulture">The culture information to use to get a formatted text for width calculations</param>
	/// <returns>The shortened content of the original text to fit the control</returns>
	public static string TrimTextToWidth(string aLabelContent, double aLabelWidth, Typeface aLabelTypefaceSettings, double aLabelFontSize, EllipsisPosition anEllipsisPosition, CultureInfo aCurrentCulture)
	{
		string previousContent = aLabelContent + StringTable.GetString(57201);
		double textWidth = aLabelWidth + ValueTable.GetDouble(3);
		// The loop stops once the text fits or once a pass no longer changes it. It therefore ends
		// even when no amount of trimming fits.
		while (textWidth > aLabelWidth && aLabelContent != previousContent)
		{
			previousContent = aLabelContent;
			// Each pass removes characters at the ellipsis position, trims whitespace, and
			// measures again with a fresh FormattedText. Cost therefore grows with the number of
			// characters removed.
			string shortenedContent = StringExtension.RemoveCharsFromString(aLabelContent, anEllipsisPosition, ValueTable.GetInt(4));
			aLabelContent = shortenedContent == null ? null : shortenedContent.Trim();
			FormattedText formattedText = new FormattedText(aLabelContent, aCurrentCulture, (FlowDirection)ValueTable.GetInt(1), aLabelTypefaceSettings, aLabelFontSize, Brushes.Black, new NumberSubstitution(), (TextFormattingMode)ValueTable.GetInt(1), ValueTable.GetDouble(3))
			{
				MaxLineCount = ValueTable.GetInt(4)
			};
			formattedText.SetFontSize(aLabelFontSize);
			textWidth = formattedText.Width;
		}
		return aLabelContent;
	}
}
