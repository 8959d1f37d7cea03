/*
 * Shared base for the advanced-option user controls. It gives each derived view a header text, an
 * info icon resource id and an info icon visibility value as dependency properties, so its XAML
 * can bind or style them.
 */
namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions;

using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using Velbebex.MVVM.Extensions;

internal class AdvancedOptionViewBase : UserControl
{
    /// <summary>
    /// The registered name comes from a lambda over the wrapper property instead of a string
    /// literal. No metadata is passed, so each property defaults to null.
    /// </summary>
    public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<AdvancedOptionViewBase>(o => o.Header),
        typeof(string),
        typeof(AdvancedOptionViewBase));

    public static readonly DependencyProperty InfoIconResourceIdProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<AdvancedOptionViewBase>(o => o.InfoIconResourceId),
        typeof(string),
        typeof(AdvancedOptionViewBase));

    public static readonly DependencyProperty IsInfoIconVisibleProperty = DependencyProperty.Register(
        ExpressionExtensions.GetPropertyNameFromTypedExpression<AdvancedOptionViewBase>(o => o.IsInfoIconVisible),
        typeof(string),
        typeof(AdvancedOptionViewBase));

    /// <summary>
    /// The wrappers only call GetValue and SetValue because bindings and styles set the dependency
    /// property directly, so extra logic here would not run.
    /// </summary>
    public string Header
    {
        get => (string)this.GetValue(HeaderProperty);
        set => this.SetValue(HeaderProperty, value);
    }

    public string InfoIconResourceId
    {
        get => (string)this.GetValue(InfoIconResourceIdProperty);
        set => this.SetValue(InfoIconResourceIdProperty, value);
    }

    public string IsInfoIconVisible
    {
        get => (string)this.GetValue(IsInfoIconVisibleProperty);
        set => this.SetValue(IsInfoIconVisibleProperty, value);
    }
}
