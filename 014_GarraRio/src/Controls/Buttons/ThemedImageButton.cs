/*
 * Declares a button built on SelectedButton that exposes themed icon settings as dependency
 * properties for templates and bindings: an icon resource id, an inversion flag, border thickness,
 * corner radius and an optional override color. Each property pairs a static registration with a
 * CLR wrapper that only calls GetValue or SetValue. No registration supplies a change callback, so
 * setting a value only stores it, and any visible effect depends on whatever reads it.
 */
using Converters;
using Velbebex.Common.Types.Drawing;
using System.Windows;

namespace GarraRio.Wpf.Controls.Buttons;

class ThemedImageButton : SelectedButton
{
    /// <summary>
    /// The registered name comes from an expression over the wrapper property, and the default
    /// string is looked up from the string table.
    /// </summary>
    public static readonly DependencyProperty IconResourceIdProperty = DependencyProperty.Register(Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedImageButton>(_ => _.IconResourceId), typeof(string), typeof(ThemedImageButton), new PropertyMetadata(StringTable.GetString(40877)));
    public string IconResourceId { get => (string)GetValue(IconResourceIdProperty); set => SetValue(IconResourceIdProperty, value); }

    /// <summary>
    /// The default is true whenever the table entry is nonzero.
    /// </summary>
    public static readonly DependencyProperty IsInvertedProperty = DependencyProperty.Register(Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedImageButton>(_ => _.IsInverted), typeof(bool), typeof(ThemedImageButton), new PropertyMetadata(ValueTable.GetInt(1) != 0));
    public bool IsInverted { get => (bool)GetValue(IsInvertedProperty); set => SetValue(IsInvertedProperty, value); }

    /// <summary>
    /// The default is a uniform thickness drawn from the same table entry as the corner radius
    /// default below.
    /// </summary>
    public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register(Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedImageButton>(_ => _.BorderThickness), typeof(Thickness), typeof(ThemedImageButton), new PropertyMetadata(new Thickness(ValueTable.GetDouble(2))));
    /// <summary>
    /// Because of new, code holding a base-class reference reaches the inherited property, not this
    /// one.
    /// </summary>
    public new Thickness BorderThickness { get => (Thickness)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }

    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedImageButton>(_ => _.CornerRadius), typeof(CornerRadius), typeof(ThemedImageButton),
        new PropertyMetadata(new CornerRadius(ValueTable.GetDouble(2))));

    public new CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }

    /// <summary>
    /// This constructor sets no change callback, so the default is null, meaning no override color.
    /// </summary>
    public static readonly DependencyProperty IconOverrideColorProperty = DependencyProperty.Register(
        Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<ThemedImageButton>(_ => _.IconOverrideColor),
        typeof(Color?), typeof(ThemedImageButton), new PropertyMetadata((PropertyChangedCallback)null));
    public Color? IconOverrideColor { get => (Color?)GetValue(IconOverrideColorProperty); set => SetValue(IconOverrideColorProperty, value); }
}
