/*
 * Defines a content control with three dependency properties: a hosting UserControl, a corner
 * radius and a selection flag. The static constructor registers each one under a name that
 * GetPropertyNameFromTypedExpression derives from an expression tree reading the matching CLR
 * property. The CLR wrappers just forward to GetValue and SetValue.
 */
using System;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Windows;
using System.Windows.Controls;

using Converters;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls;

internal sealed class BasicLozenge : ContentControl
{
    /// <summary>
    /// Registered without metadata, so its default value is null.
    /// </summary>
    public static readonly System.Windows.DependencyProperty ContainerControlProperty;
    
    public static readonly System.Windows.DependencyProperty CornerRadiusProperty;
    
    public static readonly System.Windows.DependencyProperty IsSelectedProperty;
    
    public UserControl ContainerControl
    {
        get => (UserControl)this.GetValue(ContainerControlProperty);
        set => this.SetValue(ContainerControlProperty, value);
    }

    public CornerRadius CornerRadius
    {
        get => (CornerRadius)this.GetValue(CornerRadiusProperty);
        set => this.SetValue(CornerRadiusProperty, value);
    }

    public bool IsSelected
    {
        get => (bool)this.GetValue(IsSelectedProperty);
        set => this.SetValue(IsSelectedProperty, value);
    }

    /// <summary>
    /// Runs before any instance is created, so all three fields are set before a wrapper can pass
    /// them to GetValue or SetValue.
    /// </summary>
    static BasicLozenge()
    {
        // The parameter name comes from the string table. The lambda is never compiled; it is only
        // passed to GetPropertyNameFromTypedExpression to produce the registered name.
        var parameterExpression = Expression.Parameter(typeof(BasicLozenge), StringTable.GetString(58736));
        var containerControlExpression = Expression.Property(parameterExpression, typeof(BasicLozenge).GetMethod("get_ContainerControl", Type.EmptyTypes));
        ContainerControlProperty = DependencyProperty.Register(
            Expression.Lambda<Func<BasicLozenge, object>>(containerControlExpression, parameterExpression).GetPropertyNameFromTypedExpression<BasicLozenge>(),
            typeof(UserControl),
            typeof(BasicLozenge));

        parameterExpression = Expression.Parameter(typeof(BasicLozenge), StringTable.GetString(58736));
        // CornerRadius is a value type, so the getter result is boxed with Expression.Convert,
        // because Expression.Lambda rejects a body that does not return object. The UserControl
        // getter above needs no conversion because it returns a reference type.
        var cornerRadiusExpression = Expression.Convert(Expression.Property(parameterExpression, typeof(BasicLozenge).GetMethod("get_CornerRadius", Type.EmptyTypes)), typeof(object));
        CornerRadiusProperty = DependencyProperty.Register(
            Expression.Lambda<Func<BasicLozenge, object>>(cornerRadiusExpression, parameterExpression).GetPropertyNameFromTypedExpression<BasicLozenge>(),
            typeof(CornerRadius),
            typeof(BasicLozenge),
            new UIPropertyMetadata(new CornerRadius(CornerRadii.CornerRadiusNormal)));

        parameterExpression = Expression.Parameter(typeof(BasicLozenge), StringTable.GetString(58736));
        var isSelectedExpression = Expression.Convert(Expression.Property(parameterExpression, typeof(BasicLozenge).GetMethod("get_IsSelected", Type.EmptyTypes)), typeof(object));
        IsSelectedProperty = DependencyProperty.Register(
            Expression.Lambda<Func<BasicLozenge, object>>(isSelectedExpression, parameterExpression).GetPropertyNameFromTypedExpression<BasicLozenge>(),
            typeof(bool),
            typeof(BasicLozenge),
            new UIPropertyMetadata(false));
    }

    public BasicLozenge()
    {
    }
}
