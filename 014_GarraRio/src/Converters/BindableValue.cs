/*
 * Wraps one object in a dependency property so the value can take part in WPF's property system.
 */
using System.Windows;
using Velbebex.MVVM.Extensions;

namespace Converters;

internal sealed class BindableValue : DependencyObject
{

    /// <summary>
    /// The held value
    /// </summary>
    public object Value
    {
        // The accessors only forward to GetValue/SetValue; bindings and styles set ValueProperty
        // directly without passing through them.
        get => GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    /// <summary> Identifies the Value dependency property </summary>
    public static readonly DependencyProperty ValueProperty;

    public BindableValue()
    {
    }

    static BindableValue()
    {
        // No metadata is given, so Value starts as null.
        ValueProperty =
            DependencyProperty.Register(
                ExpressionExtensions.GetPropertyNameFromTypedExpression<BindableValue>(x => x.Value),
                typeof(object),
                typeof(BindableValue));
    }
}
