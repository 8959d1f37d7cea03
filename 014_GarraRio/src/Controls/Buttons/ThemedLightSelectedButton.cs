/*
 * Gives SelectedButton a CornerRadius dependency property whose default is
 * CornerRadii.CornerRadiusNormal.
 */
using Converters;
using System.Windows;

namespace GarraRio.Wpf.Controls.Buttons;

sealed class ThemedLightSelectedButton : SelectedButton
{
    /// <summary>
    /// The name is read from HintedButton's CornerRadius member, while this type is the owner.
    /// </summary>
    public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<HintedButton>(_ => _.CornerRadius), typeof(CornerRadius), typeof(ThemedLightSelectedButton), new UIPropertyMetadata(new CornerRadius(CornerRadii.CornerRadiusNormal)));
    public new CornerRadius CornerRadius { get => (CornerRadius)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
}
