/*
 * A templated numeric up-down control. OnApplyTemplate finds the template's increment and
 * decrement buttons and its text box by part name and wires them to handlers that add or subtract
 * Step and commit typed text on Enter. Every Value is clamped to Minimum..Maximum and rounded to
 * Precision digits, and changes to Minimum, Maximum, Precision or Step re-coerce it. After each
 * change SetIsEnabled disables increment at Maximum and decrement at Minimum.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using TextBox = System.Windows.Controls.TextBox;

namespace Velbebex.Windows.Controls;

[TemplatePart(Name = "PART_IncrementButton", Type = typeof(ButtonBase))]
[TemplatePart(Name = "PART_DecrementButton", Type = typeof(ButtonBase))]
[TemplatePart(Name = "PART_ValueTextBox", Type = typeof(TextBox))]
public class SpinBox : Control
{
    #region Constants

    private const string IncrementButtonTemplatePartName = "PART_IncrementButton";
    private const string DecrementButtonTemplatePartName = "PART_DecrementButton";
    private const string ValueTextBoxTemplatePartName = "PART_ValueTextBox";

    #endregion

    #region Dependency Properties

    /// <summary>
    /// The default is 0, and the property binds two-way by default, so clicks and coercion write
    /// back to a bound source. Every assigned value passes CoerceValue before OnValueChanged runs.
    /// </summary>
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(SpinBox), new FrameworkPropertyMetadata(OnValueChanged, CoerceValue) { BindsTwoWayByDefault = true });
    /// <summary>
    /// The default of 0.001 matches the default Precision of 3. A change here also runs
    /// OnPrecisionChanged, which re-coerces Value and refreshes the buttons.
    /// </summary>
    public static readonly DependencyProperty StepProperty = DependencyProperty.Register("Step", typeof(double), typeof(SpinBox), new FrameworkPropertyMetadata(0.001000, OnPrecisionChanged));

    /// <summary>
    /// Minimum and Maximum are coerced against each other but never re-coerce each other, so order
    /// matters when moving the range. To go from 0..10 to 20..30, setting Minimum first gives an
    /// effective 10, and it stays 10 after Maximum becomes 30; set Maximum first.
    /// </summary>
    public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(SpinBox), new FrameworkPropertyMetadata(double.MinValue, OnMinimumChanged, CoerceMinimum));

    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(SpinBox), new FrameworkPropertyMetadata(double.MaxValue, OnMaximumChanged, CoerceMaximum));

    /// <summary>
    /// This is coerced into 0..3, so 5 becomes 3 and -1 becomes 0, which keeps it a valid digit
    /// count for Math.Round.
    /// </summary>
    public static readonly DependencyProperty PrecisionProperty = DependencyProperty.Register("Precision", typeof(int), typeof(SpinBox), new FrameworkPropertyMetadata(3, OnPrecisionChanged, CoercePrecision));
    public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable", typeof(bool), typeof(SpinBox), new FrameworkPropertyMetadata(true));

    static SpinBox()
    {
        // Makes the control look up its default style, and with it the template holding the PART_
        // elements, under the SpinBox type key.
        FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SpinBox), new FrameworkPropertyMetadata(typeof(SpinBox)));
    }

    public double Value 
    { 
        get => (double)this.GetValue(ValueProperty);
        set => this.SetValue(ValueProperty, value);
    }

    [Bindable(true)]
    [Category("Behavior")]
    public double Step
    {
        get => (double)this.GetValue(StepProperty);
        set => this.SetValue(StepProperty, value);
    }

    [Bindable(true)]
    [Category("Behavior")]
    public double Minimum
    {
        get => (double)this.GetValue(MinimumProperty);
        set => this.SetValue(MinimumProperty, value);
    }

    [Bindable(true)]
    [Category("Behavior")]
    public double Maximum
    {
        get => (double)this.GetValue(MaximumProperty);
        set => this.SetValue(MaximumProperty, value);
    }

    [Bindable(true)]
    [Category("Behavior")]
    public int Precision
    {
        get => (int)this.GetValue(PrecisionProperty);
        set => this.SetValue(PrecisionProperty, value);
    }

    [Bindable(true)]
    [Category("Common")]
    public bool IsEditable
    {
        get => (bool)this.GetValue(IsEditableProperty);
        set => this.SetValue(IsEditableProperty, value);
    }

    public static readonly DependencyProperty StringFormatProperty = DependencyProperty.Register("StringFormat", typeof(string), typeof(SpinBox), new PropertyMetadata(string.Empty));

    [Bindable(true)]
    [Category("Text")]
    public string StringFormat
    {
        get => (string)this.GetValue(StringFormatProperty);
        set => this.SetValue(StringFormatProperty, value);
    }

    #endregion

    #region Controls

    /// <summary>
    /// These are the template parts in use, kept so their handlers can be detached when a new
    /// template replaces them. Each is null if the template lacks that part or it has the wrong
    /// type.
    /// </summary>
    private ButtonBase? IncrementButton;
    private ButtonBase? DecrementButton;
    private TextBox? ValueTextBox;

    #endregion

    #region Methods

    public override void OnApplyTemplate()
    {
        // Detaching from the previous template's parts first stops old elements from calling into
        // this control and stops handlers from being attached twice.
        if (this.IncrementButton != null)
        {
            this.IncrementButton.Click -= this.IncrementButton_Click;
        }
        if (this.DecrementButton != null)
        {
            this.DecrementButton.Click -= this.DecrementButton_Click;
        }
        if (this.ValueTextBox != null)
        {
            this.ValueTextBox.KeyDown -= this.ValueTextBox_KeyDown;
        }

        base.OnApplyTemplate();

        this.IncrementButton = this.GetTemplateChild(IncrementButtonTemplatePartName) as ButtonBase;
        if (this.IncrementButton != null)
        {
            this.IncrementButton.Click += this.IncrementButton_Click;
        }
        this.DecrementButton = this.GetTemplateChild(DecrementButtonTemplatePartName) as ButtonBase;
        if (this.DecrementButton != null)
        {
            this.DecrementButton.Click += this.DecrementButton_Click;
        }
        this.ValueTextBox = this.GetTemplateChild(ValueTextBoxTemplatePartName) as TextBox;
        if (this.ValueTextBox != null)
        {
            this.ValueTextBox.KeyDown += this.ValueTextBox_KeyDown;
        }
        // Sets the new buttons' state for the current Value at once, since no property change may
        // follow.
        SetIsEnabled(this);
    }

    private static void OnValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
        SpinBox control = (SpinBox)obj;
        SetIsEnabled(control);
    }

    private static void OnMinimumChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
        SpinBox control = (SpinBox)obj;
        control.CoerceValue(ValueProperty);
        SetIsEnabled(control);
    }

    private static void OnMaximumChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
        SpinBox control = (SpinBox)obj;
        control.CoerceValue(ValueProperty);
        SetIsEnabled(control);
    }

    private static void OnPrecisionChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
        SpinBox control = (SpinBox)obj;
        // A smaller Precision re-rounds the current Value; for example, 1.236 becomes 1.24 when
        // Precision drops from 3 to 2.
        control.CoerceValue(ValueProperty);
        SetIsEnabled(control);
    }

    /// <summary>
    /// Looks the buttons up by part name on each call and does nothing before a template is
    /// applied. Exact equality works because clamping returns the bound itself: with range 0..1 and
    /// Step 0.3, 0.9 + 0.3 clamps to exactly 1 and disables increment.
    /// </summary>
    private static void SetIsEnabled(SpinBox control)
    {
        if (control.GetTemplateChild("PART_IncrementButton") is ButtonBase button)
        {
            button.IsEnabled = control.Value != control.Maximum;
        }
        if (control.GetTemplateChild("PART_DecrementButton") is ButtonBase button2)
        {
            button2.IsEnabled = control.Value != control.Minimum;
        }
    }

    /// <summary>
    /// Clamps first and rounds only in-range values, so a clamped result keeps the bound's own
    /// digits. For example, Maximum 1.23456 with Precision 2 turns 5 into 1.23456, while 0.4567
    /// becomes 0.46. Midpoints round to even, so 0.125 becomes 0.12.
    /// </summary>
    private static object CoerceValue(DependencyObject dependencyObject, object baseValue)
    {
        SpinBox spinBox = (SpinBox)dependencyObject;

        double baseDoubleValue = spinBox.Minimum;
        double doubleValue = (double)baseValue;
        if (doubleValue < baseDoubleValue)
        {
            return baseDoubleValue;
        }
        baseDoubleValue = spinBox.Maximum;
        if (doubleValue > baseDoubleValue)
        {
            return baseDoubleValue;
        }
        int precision = spinBox.Precision;
        return Math.Round(doubleValue, precision);
    }

    private static object CoerceMinimum(DependencyObject dependencyObject, object baseValue)
    {
        SpinBox spinBox = (SpinBox)dependencyObject;

        // Caps Minimum at the current Maximum, so Minimum 15 with Maximum 10 becomes 10.
        double baseDoubleValue = spinBox.Maximum;
        double doubleValue = (double)baseValue;
        if (doubleValue > baseDoubleValue)
        {
            return baseDoubleValue;
        }
        return doubleValue;
    }

    private static object CoerceMaximum(DependencyObject dependencyObject, object baseValue)
    {
        SpinBox spinBox = (SpinBox)dependencyObject;

        double baseDoubleValue = spinBox.Minimum;
        double doubleValue = (double)baseValue;
        if (doubleValue < baseDoubleValue)
        {
            return baseDoubleValue;
        }
        return doubleValue;
    }

    private static object CoercePrecision(DependencyObject dependencyObject, object baseValue)
    {
        int intValue = (int)baseValue;
        if (intValue < 0)
        {
            return 0;
        }
        if (intValue > 3)
        {
            return 3;
        }
        return intValue;
    }

    private void IncrementButton_Click(object sender, RoutedEventArgs e)
    {
        // The sum goes through SetValue, so it is clamped and rounded. With Precision 3, 0.1 + 0.2
        // gives 0.30000000000000004, which is stored as 0.3.
        Value += Step;
    }

    private void DecrementButton_Click(object sender, RoutedEventArgs e)
    {
        Value -= Step;
    }

    private void ValueTextBox_KeyDown(object sender, KeyEventArgs e)
    {
        // Only Enter is acted on, and the key is not marked handled.
        if (e.Key != Key.Enter)
            return;

        if (sender is not TextBox textBox)
            return;

        // Pushes the Text binding to its source now instead of waiting for its trigger, which for
        // TextBox.Text is focus loss by default. A text box with no Text binding is left alone.
        BindingExpressionBase? binding = BindingOperations.GetBindingExpressionBase(textBox, TextBox.TextProperty);
        if (binding is null)
            return;

        binding.UpdateSource();
    }

    #endregion
}
