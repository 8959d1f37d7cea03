/*
 * Defines a button for one thumbnail in a waveform navigator, with selection state, size, position
 * and a buffer title exposed as dependency properties so they can be bound and styled. The static
 * constructor registers all four properties and takes each name from an expression tree built over
 * the matching CLR getter. The CLR properties only read and write those registered values. Only
 * Size has a change callback, which copies the new dimensions onto the button's own Width and
 * Height; this class stores Position but does not use it for layout.
 */
using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;

using Size = Velbebex.Common.Types.Drawing.Size;
using Point = Velbebex.Common.Types.Drawing.Point;
using Expression = System.Linq.Expressions.Expression;

namespace GarraRio.Wpf.Controls.Buttons;

internal sealed class WaveformNavigatorThumbnailButton : Button
{
    public static DependencyProperty IsSelectedProperty;
    public static DependencyProperty SizeProperty;
    public static DependencyProperty PositionProperty;
    public static DependencyProperty BufferTitleProperty;

    static WaveformNavigatorThumbnailButton()
    {
        // Each registration builds the lambda o => (object)o.Prop by hand from the getter's
        // MethodInfo and passes it to GetPropertyNameFromTypedExpression, so the registered name
        // comes from the CLR property.
        var parameter = Expression.Parameter(typeof(WaveformNavigatorThumbnailButton), "o");
        IsSelectedProperty = DependencyProperty.Register(
            Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<WaveformNavigatorThumbnailButton>(Expression.Lambda<Func<WaveformNavigatorThumbnailButton, object>>(
                Expression.Convert(
                    Expression.Property(parameter, typeof(WaveformNavigatorThumbnailButton).GetMethod("get_IsSelected")), typeof(object)), parameter)), typeof(bool), typeof(WaveformNavigatorThumbnailButton));

        parameter = Expression.Parameter(typeof(WaveformNavigatorThumbnailButton), "o");

        // This is the only registration that passes metadata. It wires in SizePropertyChanged so
        // that setting Size also resizes the button.
        SizeProperty = DependencyProperty.Register(
            Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<WaveformNavigatorThumbnailButton>(Expression.Lambda<Func<WaveformNavigatorThumbnailButton, object>>(
                Expression.Convert(
                    Expression.Property(parameter, typeof(WaveformNavigatorThumbnailButton).GetMethod("get_Size")), typeof(object)), parameter)), typeof(Size), typeof(WaveformNavigatorThumbnailButton), new PropertyMetadata(SizePropertyChanged));
        
        parameter = Expression.Parameter(typeof(WaveformNavigatorThumbnailButton), "o");
        PositionProperty = DependencyProperty.Register(
            Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<WaveformNavigatorThumbnailButton>(Expression.Lambda<Func<WaveformNavigatorThumbnailButton, object>>(
                Expression.Convert(
                    Expression.Property(parameter, typeof(WaveformNavigatorThumbnailButton).GetMethod("get_Position")), typeof(object)), parameter)), typeof(Point), typeof(WaveformNavigatorThumbnailButton));
        
        parameter = Expression.Parameter(typeof(WaveformNavigatorThumbnailButton), "o");
        // No Convert to object wraps this getter, because string is a reference type and is
        // already assignable to the lambda's object return type.
        BufferTitleProperty = DependencyProperty.Register(
            Velbebex.MVVM.Extensions.ExpressionExtensions.GetPropertyNameFromTypedExpression<WaveformNavigatorThumbnailButton>(Expression.Lambda<Func<WaveformNavigatorThumbnailButton, object>>(
                Expression.Property(parameter, typeof(WaveformNavigatorThumbnailButton).GetMethod("get_BufferTitle")), parameter)), typeof(string), typeof(WaveformNavigatorThumbnailButton));
    }

    public bool IsSelected
    {
        // With no metadata given, WPF defaults a bool property to false, so this cast succeeds
        // before any value is set.
        get => (bool)GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }

    public Size Size
    {
        get => (Size)GetValue(SizeProperty);
        set => SetValue(SizeProperty, value);
    }

    public Point Position
    {
        get => (Point)GetValue(PositionProperty);
        set => SetValue(PositionProperty, value);
    }
    
    public string BufferTitle
    {
        get => (string)GetValue(BufferTitleProperty);
        set => SetValue(BufferTitleProperty, value);
    }

    /// <summary>
    /// Calls on other objects and new values that are not a Size, such as null, are ignored, so
    /// clearing Size keeps the last Width and Height. Example: a Size of 120 by 40 sets Width to
    /// 120 and Height to 40.
    /// </summary>
    private static void SizePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
        if(d is not WaveformNavigatorThumbnailButton wfButton) return;
        if(e.NewValue is not Size thumbnailSize) return;
        wfButton.Width = thumbnailSize.Width;
        wfButton.Height = thumbnailSize.Height;
    }
}
