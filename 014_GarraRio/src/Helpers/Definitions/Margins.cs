/*
 * Publishes layout spacing values as read-only WPF dependency properties for XAML binding, using
 * the same key, identifier and getter pattern as the font sizes. Three entries are plain integers
 * and three are Thickness values. All defaults are fixed in the metadata here rather than read
 * from another class. Nothing here sets them, so an instance returns these defaults unless code in
 * the assembly holding a key sets a local value.
 */
using System.Windows;

namespace GarraRio.Wpf.Helpers.Definitions;

internal sealed class Margins : DependencyObject
{
    /// <summary>
    /// Registered as int, so the getter's cast must stay int. The literal default of 36 is boxed as
    /// int, which passes the type check WPF applies to metadata defaults at registration.
    /// </summary>
    internal static readonly DependencyPropertyKey ExtraLargeMarginKey = DependencyProperty.RegisterReadOnly(
        nameof(ExtraLargeMargin),
        typeof(int),
        typeof(Margins),
        new PropertyMetadata(36));
    
    public static DependencyProperty ExtraLargeMarginProperty = ExtraLargeMarginKey.DependencyProperty;
    public int ExtraLargeMargin => (int)GetValue(ExtraLargeMarginProperty);

    internal static readonly DependencyPropertyKey LargeMarginKey = DependencyProperty.RegisterReadOnly(
        nameof(LargeMargin),
        typeof(int),
        typeof(Margins),
        new PropertyMetadata(15));
    
    public static DependencyProperty LargeMarginProperty = LargeMarginKey.DependencyProperty;
    public int LargeMargin => (int)GetValue(LargeMarginProperty);

    internal static readonly DependencyPropertyKey NormalMarginKey = DependencyProperty.RegisterReadOnly(
        nameof(NormalMargin),
        typeof(int),
        typeof(Margins),
        new PropertyMetadata(28));
    
    public static DependencyProperty NormalMarginProperty = NormalMarginKey.DependencyProperty;
    public int NormalMargin => (int)GetValue(NormalMarginProperty);

    /// <summary>
    /// Thickness arguments run left, top, right, bottom. This default leaves 2 on three sides and
    /// 15 below.
    /// </summary>
    internal static readonly DependencyPropertyKey ExpanderMarginKey = DependencyProperty.RegisterReadOnly(
        nameof(ExpanderMargin),
        typeof(Thickness),
        typeof(Margins),
        new PropertyMetadata(new Thickness(2, 2, 2, 15)));
    
    public static DependencyProperty ExpanderMarginProperty = ExpanderMarginKey.DependencyProperty;
    public Thickness ExpanderMargin => (Thickness)GetValue(ExpanderMarginProperty);

    /// <summary>
    /// Here the 20 falls on the top edge, with 2 on the left, right and bottom.
    /// </summary>
    internal static readonly DependencyPropertyKey ExpanderHeaderBottomMarginKey = DependencyProperty.RegisterReadOnly(
        nameof(ExpanderHeaderBottomMargin),
        typeof(Thickness),
        typeof(Margins),
        new PropertyMetadata(new Thickness(2, 20, 2, 2)));
    
    public static DependencyProperty ExpanderHeaderBottomMarginProperty = ExpanderHeaderBottomMarginKey.DependencyProperty;
    public Thickness ExpanderHeaderBottomMargin => (Thickness)GetValue(ExpanderHeaderBottomMarginProperty);

    /// <summary>
    /// Symmetric on both axes: 34 on the left and right, 8 on the top and bottom.
    /// </summary>
    internal static readonly DependencyPropertyKey OptionsPanelMarginsKey = DependencyProperty.RegisterReadOnly(
        nameof(OptionsPanelMargins),
        typeof(Thickness),
        typeof(Margins),
        new PropertyMetadata(new Thickness(34,8, 34, 8)));
    
    public static readonly DependencyProperty OptionsPanelMarginsProperty = OptionsPanelMarginsKey.DependencyProperty;
    public Thickness OptionsPanelMargins => (Thickness) GetValue(OptionsPanelMarginsProperty);
}
