using System;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using SimpleControls;

namespace TorleLia.SimpleControls;

/// <summary>
/// Extends the <see cref="SimpleLabel"/> object with object-tag and word-wrapping
/// options.
/// </summary>
public class SimpleLabelEx : SimpleLabelEx<object>
{

    #region Construction
    /// <summary>
    /// Initializes a new instance of the <see cref="SimpleLabelEx"/> class.
    /// </summary>
    public SimpleLabelEx(string text)
      : base(text)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SimpleLabelEx"/> class.
    /// </summary>
    public SimpleLabelEx(ISimpleContainer parent, string text, Font font)
      : base(parent, text, font)
    {
    }
    #endregion
}

/// <summary>
/// Extends the <see cref="SimpleLabel"/> object with object-tag and word-wrapping
/// options.
/// </summary>
public class SimpleLabelEx<T> : SimpleLabel
{
    /// <summary>
    /// Holds the unwrapped text. base.Text holds the wrapped copy shown on screen.
    /// </summary>
    private string textValue;
    private T? tagValue;

    #region Construction
    /// <summary>
    /// Initializes a new instance of the <see cref="SimpleLabelEx{T}"/> class.
    /// </summary>
    public SimpleLabelEx(string text)
      : base()
    {
        Text=text;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SimpleLabelEx{T}"/> class.
    /// </summary>
    public SimpleLabelEx(ISimpleContainer parent, string text, Font font)
      : base(parent, text, font)
    {
        Text=text;
    }
    #endregion

    /// <summary>
    /// Gets or sets some object data associated to this control.
    /// </summary>
    public T? Tag
    {
        get { return tagValue; }
        set { tagValue=value; }
    }

    #region Public Properties
    /// <summary>
    /// Gets or sets the text of the label.
    /// </summary>
    public new string Text
    {
        get { return textValue; }
        set
        {
            textValue=value;
            // Wraps to the current width in pixels, so each width change needs the text
            // reassigned.
            base.Text=WordWrap ? WrapText(textValue, Size.Width) : textValue;
        }
    }

    /// <summary>
    /// Gets or sets the word-wrapping behaviour of the label.
    /// </summary>
    public new bool WordWrap
    {
        get { return base.WordWrap; }
        set
        {
            base.WordWrap=value;
            // Reassigning the text applies or removes wrapping at once.
            Text=textValue;
        }
    }
    #endregion

    #region Private Methods
    private string WrapText(string text, int pixels)
    {
        // "\r", "\r\r", "\r\n" and "\r\r\n" become Environment.NewLine, and the ends are trimmed.
        // Words are split only on spaces.
        text=Regex.Replace(text, @"\r{1,2}\n?", Environment.NewLine).Trim();
        string[] split=text.Split(new char[] { ' ' },
                                  StringSplitOptions.RemoveEmptyEntries);
        StringBuilder returnText=new StringBuilder();
        Graphics? graphics=CreateGraphics();
        string? tempTo=String.Empty, sTest;
        if (graphics != null)
        {
            foreach (string str in split)
            {
                // On the first word tempTo is empty, so the candidate starts with a space. A word
                // wider than pixels is never broken; it goes on its own line.
                sTest=String.Format("{0} {1}", tempTo.Trim(), str.Trim());
                SizeF size=graphics.MeasureString(sTest, Font);
                if (size.Width > pixels)
                {
                    returnText.AppendLine(tempTo);
                    tempTo=str;
                }
                else
                {
                    tempTo=sTest;
                }
            }
            // Flushes the last line, so the result always ends with a newline.
            returnText.AppendLine(tempTo);
            return returnText.ToString();
        }
        else
        {
            // Without graphics the text is normalised but left unwrapped.
            return text;
        }
    }
    #endregion

    #region Event Handling
    /// <summary>
    /// Raises the <see cref="SimpleLabel.Resize"/> event.
    /// </summary>
    /// <param name="args">An <see cref="EventArgs" /> that contains the event data.</param>
    protected override void OnResize(EventArgs args)
    {
        // Rewraps to the new size before the base raises Resize.
        Text=textValue;
        base.OnResize(args);
    }
    #endregion
}
