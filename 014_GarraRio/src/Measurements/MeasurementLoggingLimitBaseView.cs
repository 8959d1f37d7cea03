/*
 * Base user control that declares two bindable dependency properties, a string resource id for a
 * toggle and an integer count of calculator decimal places, so views that derive from it can
 * receive both from XAML or bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Measurements;

internal class MeasurementLoggingLimitBaseView : UserControl
{
    #region Dependency properties

    /// <summary>
    /// Registered with a null default, so the getter returns null until a value is set or bound.
    /// </summary>
    public static readonly DependencyProperty ToggleResourceIdProperty = DependencyProperty.Register(
        nameof(ToggleResourceId),
        typeof(string),
        typeof(MeasurementLoggingLimitBaseView),
        new PropertyMetadata(null));

    public string ToggleResourceId
    {
        get => (string)GetValue(ToggleResourceIdProperty);
        set => SetValue(ToggleResourceIdProperty, value);
    }

    /// <summary>
    /// Defaults to 0 when nothing is set.
    /// </summary>
    public static readonly DependencyProperty CalculatorDecimalPlacesProperty = DependencyProperty.Register(
        nameof(CalculatorDecimalPlaces),
        typeof(int),
        typeof(MeasurementLoggingLimitBaseView),
        new PropertyMetadata(0));

    public int CalculatorDecimalPlaces
    {
        get => (int)GetValue(CalculatorDecimalPlacesProperty);
        set => SetValue(CalculatorDecimalPlacesProperty, value);
    }
    #endregion
}
