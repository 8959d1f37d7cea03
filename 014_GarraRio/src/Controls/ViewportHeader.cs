/*
 * Extends Button with the values a viewport header carries: two selection flags, a caption, the
 * icon's visibility, resource id and override color, and close and select commands. Each wrapper
 * property only reads or writes its dependency property. No change callbacks or coercion are
 * registered, so the control reacts to none of these values itself and leaves every effect to
 * whatever binds to them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Extensions;

namespace GarraRio.Wpf.Controls;

/// <summary>
/// Displays information on a viewport used in the waveform view
/// </summary>
internal sealed class ViewportHeader : Button
{
    public static readonly DependencyProperty IsSelectedProperty;
    public static readonly DependencyProperty IsVisualSelectedProperty;
    public static readonly DependencyProperty HeaderNameProperty;
    public static readonly DependencyProperty HeaderIconVisibilityProperty;
    public static readonly DependencyProperty HeaderIconResourceIdProperty;
    public static readonly DependencyProperty HeaderIconOverrideColorProperty;
    public static readonly DependencyProperty CloseCommandProperty;
    public static readonly DependencyProperty SelectCommandProperty;

    public bool IsSelected
    {
        get => (bool)GetValue(IsSelectedProperty);
        set => SetValue(IsSelectedProperty, value);
    }

    public bool IsVisualSelected
    {
        get => (bool)GetValue(IsVisualSelectedProperty);
        set => SetValue(IsVisualSelectedProperty, value);
    }

    public string HeaderName
    {
        get => (string)GetValue(HeaderNameProperty);
        set => SetValue(HeaderNameProperty, value);
    }

    public Visibility HeaderIconVisibility
    {
        get => (Visibility)GetValue(HeaderIconVisibilityProperty);
        set => SetValue(HeaderIconVisibilityProperty, value);
    }

    public string HeaderIconResourceId
    {
        get => (string)GetValue(HeaderIconResourceIdProperty);
        set => SetValue(HeaderIconResourceIdProperty, value);
    }

    public Color? HeaderIconOverrideColor
    {
        get => (Color?)GetValue(HeaderIconOverrideColorProperty);
        set => SetValue(HeaderIconOverrideColorProperty, value);
    }

    public ICommand? CloseCommand
    {
        get => (ICommand?)GetValue(CloseCommandProperty);
        set => SetValue(CloseCommandProperty, value);
    }

    public ICommand? SelectCommand
    {
        get => (ICommand?)GetValue(SelectCommandProperty);
        set => SetValue(SelectCommandProperty, value);
    }

    /// <summary>
    /// Runs once before the first ViewportHeader is created, so every property is registered before
    /// any wrapper calls GetValue.
    /// </summary>
    static ViewportHeader()
    {
        // Both selection flags start false and are independent, because no callback links them:
        // setting one never changes the other.
        IsSelectedProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportHeader>(x => x.IsSelected), typeof(bool), typeof(ViewportHeader), new PropertyMetadata(false));
        IsVisualSelectedProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportHeader>(x => x.IsVisualSelected), typeof(bool), typeof(ViewportHeader), new PropertyMetadata(false));
        // A header whose name is never set reads as the placeholder "UNAVAILABLE" rather than null
        // or an empty string.
        HeaderNameProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportHeader>(x => x.HeaderName), typeof(string), typeof(ViewportHeader), new PropertyMetadata("UNAVAILABLE"));
        // Hidden, unlike Collapsed, keeps the icon's layout space reserved while the icon is not
        // drawn.
        HeaderIconVisibilityProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportHeader>(x => x.HeaderIconVisibility), typeof(Visibility), typeof(ViewportHeader), new PropertyMetadata(Visibility.Hidden));
        // The cast selects the PropertyMetadata overload that takes a default value, so the
        // resource id starts as null.
        HeaderIconResourceIdProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportHeader>(x => x.HeaderIconResourceId), typeof(string), typeof(ViewportHeader), new PropertyMetadata((object)null));
        // The default stays null, which the nullable type lets readers treat as having no override
        // color.
        HeaderIconOverrideColorProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportHeader>(x => x.HeaderIconOverrideColor), typeof(Color?), typeof(ViewportHeader), new PropertyMetadata(null));
        // Both commands are registered without metadata, so they default to null, and the nullable
        // wrapper types match that.
        CloseCommandProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportHeader>(x => x.CloseCommand), typeof(ICommand), typeof(ViewportHeader));
        SelectCommandProperty = DependencyProperty.Register(ExpressionExtensions.GetPropertyNameFromTypedExpression<ViewportHeader>(x => x.SelectCommand), typeof(ICommand), typeof(ViewportHeader));
    }
}
