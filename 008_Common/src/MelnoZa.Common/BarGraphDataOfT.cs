using System;
using System.Globalization;
using System.Text;
using System.Threading;
using BrivaVik;
using BrivaVik.Ranges;

namespace MelnoZa.Common;

/// <summary>Represents bar data.</summary>
/// <typeparam name="T">The type of the tag.</typeparam>
/// <seealso cref="IChangeable" />
public class BarGraphData<T> : IChangeable
{
    /// <summary>The list of changed event handlers.</summary>
    private EventHandler? m_changedEventHandlers;
    /// <summary>The tag value.</summary>
    private T? m_tag;
    /// <summary>The value of the bar graph value.</summary>
    private double m_value;
    /// <summary>The value of the second bar graph value.</summary>
    private double m_value2;
    /// <summary>The value two value width.</summary>
    private double m_valueWidth;
    /// <summary>The bar caption.</summary>
    private string m_caption = string.Empty;
    /// <summary>The small caption text; non localized.</summary>
    private string m_smallCaption = string.Empty;
    /// <summary>The caption/value format.</summary>
    private static readonly string s_capValFormat = (Properties.Resources.BarGraphData_CapVal);
    /// <summary>The default color to use if a color is not provided.</summary>
    private static readonly System.Drawing.Color s_defaultColor = System.Drawing.Color.Red;

    /// <summary>Initializes a new instance of the <see cref="BarGraphData{T}"/> class.</summary>
    /// <param name="value">The bar value.</param>
    /// <param name="name">The bar name.</param>
    /// <param name="color">The color of the bar.</param>
    public BarGraphData(double value, string name, System.Drawing.Color color) : this(value, name)
    {
        Color = color;
    }

    /// <summary>Initializes a new instance of the <see cref="BarGraphData{T}"/> class.</summary>
    /// <param name="value">The bar value.</param>
    /// <param name="name">The bar name.</param>
    /// <param name="color">The color of the bar.</param>
    /// <param name="range">The bar value min-max range.</param>
    public BarGraphData(double value, string name, System.Drawing.Color color, RangeD range) : this(value, name)
    {
        Color = color;
        MinMaxRange = range;
    }

    /// <summary>Initializes a new instance of the <see cref="BarGraphData{T}"/> class.</summary>
    /// <param name="value">The bar value.</param>
    /// <param name="name">The bar name.</param>
    /// <param name="color">The color of the bar.</param>
    /// <param name="range">The bar value min-max range.</param>
    /// <param name="counter">The counter value.</param>
    /// <param name="counterOver">When counter value is above this number a message is</param>
    public BarGraphData(double value, string name, System.Drawing.Color color, RangeD range, int counter, int counterOver)
        : this(value, name, color, range)
    {
        CounterOver = counterOver;
        CounterValue = counter;
    }

    /// <summary>Initializes a new instance of the <see cref="BarGraphData{T}"/> class.</summary>
    /// <param name="value">The bar value.</param>
    /// <param name="variation">Low/High variation from value.</param>
    /// <param name="name">The bar name.</param>
    /// <param name="color">The color of the bar.</param>
    /// <param name="range">The bar value min-max range.</param>
    /// <param name="counter">The counter value.</param>
    /// <param name="counterOver">When counter value is above this number a message is</param>
    public BarGraphData(double value, RangeD variation, string name, System.Drawing.Color color, RangeD range, int counter, int counterOver)
        : this(value, name, color, range)
    {
        Variation = variation;
        CounterOver = counterOver;
        CounterValue = counter;
    }

    /// <summary>Initializes a new instance of the <see cref="BarGraphData{T}"/> class.</summary>
    /// <param name="value">The bar value.</param>
    /// <param name="valueWidth">Width of the bar value.</param>
    /// <param name="value2">The 2nd value.</param>
    /// <param name="name">The bar name.</param>
    /// <param name="color">The color of the bar.</param>
    /// <param name="color2">The color2 of the 2nd value.</param>
    /// <param name="minMax">The bar value min-max range.</param>
    /// <param name="counter">The counter value.</param>
    /// <param name="counterOver">When counter value is above this number a message is</param>
    public BarGraphData(double value, double valueWidth, double value2, string name, System.Drawing.Color color, System.Drawing.Color color2, RangeD minMax, int counter, int counterOver)
        : this(value, name, color, minMax, counter, counterOver)
    {
        ValueWidth = valueWidth;
        Value2 = value2;
        Color2 = color2;
    }

    /// <summary>Initializes a new instance of the <see cref="BarGraphData{T}"/> class.</summary>
    /// <param name="value">The bar value.</param>
    /// <param name="valueWidth">Width of the bar value.</param>
    /// <param name="value2">The 2nd value.</param>
    /// <param name="variation">Low/High variation from value.</param>
    /// <param name="name">The bar name.</param>
    /// <param name="color">The color of the bar.</param>
    /// <param name="color2">The color2 of the 2nd value.</param>
    /// <param name="range">The bar value min-max range.</param>
    /// <param name="counter">The counter value.</param>
    /// <param name="counterOver">When counter value is above this number a message is</param>
    public BarGraphData(double value, double valueWidth, double value2, RangeD variation, string name, System.Drawing.Color color, System.Drawing.Color color2, RangeD range, int counter, int counterOver)
        : this(value, name, color, range)
    {
        Variation = variation;
        ValueWidth = valueWidth;
        Value2 = value2;
        Color2 = color2;
        CounterOver = counterOver;
        CounterValue = counter;
    }

    /// <summary>Initializes a new instance of the <see cref="BarGraphData{T}"/> class.</summary>
    /// <param name="value">The bar value.</param>
    /// <param name="name">The bar name.</param>
    private BarGraphData(double value, string name)
    {
        Value = value;
        Caption = name;
        Color = s_defaultColor;
        Color2 = s_defaultColor;
        MinMaxRange = new RangeD(0, 1);
        ValueWidth = 1;
        ShowMinMaxLegend = true;
    }

    /// <summary>Occurs when this instance is changed.</summary>
    public event EventHandler? Changed
    {
        add
        {
            EventHandler? prevHandler;
            EventHandler? newHandler = m_changedEventHandlers;
            do
            {
                prevHandler = newHandler;
                EventHandler newValue = (EventHandler)Delegate.Combine(prevHandler, value)!;
                newHandler = Interlocked.CompareExchange(ref m_changedEventHandlers, newValue, prevHandler);
            }
            while ((object?)newHandler != prevHandler);
        }

        remove
        {
            EventHandler? prevHandler;
            EventHandler? newHandler = m_changedEventHandlers;
            do
            {
                prevHandler = newHandler;
                EventHandler? newValue = (EventHandler?)Delegate.Remove(prevHandler, value);
                newHandler = Interlocked.CompareExchange(ref m_changedEventHandlers, newValue, prevHandler);
            }
            while ((object?)newHandler != prevHandler);
        }
    }

    /// <summary>Gets or sets the value.</summary>
    public double Value { get => m_value; private set => m_value = value; }

    /// <summary>Gets or sets the value 2.</summary>
    public double Value2 { get => m_value2; private set => m_value2 = value; }

    /// <summary>Gets or sets the width of the value.</summary>
    public double ValueWidth { get => m_valueWidth; private set => m_valueWidth = value; }

    /// <summary>Gets or sets the variation.</summary>
    public RangeD Variation { get; private set; }

    /// <summary>Gets the bar caption.</summary>
    public string Caption { get => m_caption; private set => m_caption = value; }

    /// <summary>Gets or sets the small caption text; non localized.</summary>
    public string SmallCaption
    {
        get => m_smallCaption;
        set
        {
            // Same as caption.
            if (Caption == value)
            {
                return;
            }

            m_smallCaption = value;
            OnChanged(this, new EventArgs());
        }
    }

    /// <summary>Gets or sets a value indicating whether this instance is a math result.</summary>
    public bool IsMathResult { get; set; }

    /// <summary>Gets or sets a value indicating whether this instance is a microphone channel.</summary>
    public bool IsMicrophone { get; set; }

    /// <summary>Gets the color.</summary>
    public System.Drawing.Color Color { get; private set; }

    /// <summary>Gets the color2.</summary>
    public System.Drawing.Color Color2 { get; private set; }

    /// <summary>Gets the value range.</summary>
    public RangeD MinMaxRange { get; private set; }

    /// <summary>Gets a value indicating whether to display the min-max legend.</summary>
    public bool ShowMinMaxLegend { get; private set; }

    /// <summary>Gets or sets a custom value to use by default and hold and single shot bar graphs.</summary>
    public System.Drawing.Color BarColor { get; private set; } = System.Drawing.Color.FromArgb(52, System.Drawing.Color.CornflowerBlue);

    /// <summary>Gets the counter value.</summary>
    public int CounterValue { get; private set; }

    /// <summary>
    /// Gets the maximum counter value. If the counter value is above this value a message will be displayed when graph
    /// displayed.
    /// </summary>
    public int CounterOver { get; private set; } = 50;

    /// <summary>Gets or sets the tag.</summary>
    public T? Tag { get => m_tag; set => m_tag = value; }

    /// <summary>Gets or sets the group; used to group this graph with other graphs.</summary>
    public int Group { get; set; }

    /// <summary>Gets or sets the tool tip header.</summary>
    public string TooltipHeader { get; set; } = string.Empty;

    /// <summary>Gets or sets the notes; to display when mouse over.</summary>
    public string Notes { get; set; } = string.Empty;

    /// <summary>Returns the bar name and value in string format.</summary>
    /// <returns>The bar name and value in readable string format.</returns>
    public override string ToString() => string.Format(CultureInfo.CurrentCulture, s_capValFormat, Caption, Value, Color);

    /// <summary>Called when the <see cref="Changed"/> event is raised.</summary>
    /// <param name="sender">The sending object.</param>
    /// <param name="e">The event args.</param>
    private void OnChanged(object sender, EventArgs e)
    {
        try
        {
            EventHandler? eventHandler = m_changedEventHandlers;
            eventHandler?.Invoke(sender, e);
        }
        catch (Exception)
        {
            // ignored
        }
    }
}
