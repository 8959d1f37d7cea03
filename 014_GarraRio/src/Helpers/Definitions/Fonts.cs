/*
 * Exposes a fixed set of font sizes as read-only WPF dependency properties so that XAML can bind
 * to them on an instance of this class. Each size follows the same three-part pattern: an internal
 * registration key, the public property identifier taken from that key, and a CLR getter that
 * reads through GetValue. The values are copied from the matching static members of the
 * Velbebex.Services.Definitions.Fonts class into the property metadata when this type is
 * initialized. Nothing here writes them afterwards, so an instance reports those defaults unless
 * code holding a key sets a local value.
 */
using System.Windows;

namespace GarraRio.Wpf.Helpers.Definitions;

internal sealed class Fonts : DependencyObject
{

    /// <summary>
    /// RegisterReadOnly returns a key rather than a settable identifier, and only code holding that
    /// key can call SetValue. Because the key is internal, code outside this assembly can read the
    /// size but cannot change it.
    /// </summary>
    internal static readonly DependencyPropertyKey ExtraSmallKey = DependencyProperty.RegisterReadOnly(
        nameof(ExtraSmall),
        typeof(double),
        typeof(Fonts),
        new PropertyMetadata(Velbebex.Services.Definitions.Fonts.ExtraSmall));
    /// <summary>
    /// This identifier is derived from the key and is what bindings and GetValue use. It carries no
    /// write access by itself.
    /// </summary>
    public static DependencyProperty ExtraSmallProperty = ExtraSmallKey.DependencyProperty;

    /// <summary>
    /// Returns the metadata default unless code with the key has set a local value on this
    /// instance.
    /// </summary>
    public double ExtraSmall => (double)GetValue(ExtraSmallProperty);

    internal static readonly DependencyPropertyKey SmallKey = DependencyProperty.RegisterReadOnly(
        nameof(Small),
        typeof(double),
        typeof(Fonts),
        new PropertyMetadata(Velbebex.Services.Definitions.Fonts.Small));
    public static DependencyProperty SmallProperty = SmallKey.DependencyProperty;

    public double Small => (double)GetValue(SmallProperty);

    internal static readonly DependencyPropertyKey MediumKey = DependencyProperty.RegisterReadOnly(
        nameof(Medium),
        typeof(double),
        typeof(Fonts),
        new PropertyMetadata(Velbebex.Services.Definitions.Fonts.Medium));

    public static DependencyProperty MediumProperty = MediumKey.DependencyProperty;

    public double Medium => (double)GetValue(MediumProperty);

    internal static readonly DependencyPropertyKey LargeKey = DependencyProperty.RegisterReadOnly(
        nameof(Large),
        typeof(double),
        typeof(Fonts),
        new PropertyMetadata(Velbebex.Services.Definitions.Fonts.Large));

    public static DependencyProperty LargeProperty = LargeKey.DependencyProperty;

    public double Large => (double)GetValue(LargeProperty);

    /// <summary>
    /// The registered name comes from nameof on the getter. Renaming the getter therefore renames
    /// the dependency property, and any XAML binding that uses that path must change with it.
    /// </summary>
    internal static readonly DependencyPropertyKey CalculatorKey = DependencyProperty.RegisterReadOnly(
        nameof(Calculator),
        typeof(double),
        typeof(Fonts),
        new PropertyMetadata(Velbebex.Services.Definitions.Fonts.Calculator));

    public static DependencyProperty CalculatorProperty = CalculatorKey.DependencyProperty;

    public double Calculator => (double)GetValue(CalculatorProperty);

    internal static readonly DependencyPropertyKey MeasurementsLargeKey = DependencyProperty.RegisterReadOnly(
        nameof(MeasurementsLarge),
        typeof(double),
        typeof(Fonts),
        new PropertyMetadata(Velbebex.Services.Definitions.Fonts.MeasurementsLarge));

    public static DependencyProperty MeasurementsLargeProperty = MeasurementsLargeKey.DependencyProperty;

    public double MeasurementsLarge => (double)GetValue(MeasurementsLargeProperty);

    internal static readonly DependencyPropertyKey MeasurementsLargeMinSizeKey = DependencyProperty.RegisterReadOnly(
        nameof(MeasurementsLargeMinSize),
        typeof(double),
        typeof(Fonts),
        new PropertyMetadata(Velbebex.Services.Definitions.Fonts.MeasurementsLargeMinSize));

    public static DependencyProperty MeasurementsLargeMinsizeProperty = MeasurementsLargeMinSizeKey.DependencyProperty;

    public double MeasurementsLargeMinSize => (double)GetValue(MeasurementsLargeMinsizeProperty);

    internal static readonly DependencyPropertyKey AutoCompleteListBoxKey = DependencyProperty.RegisterReadOnly(
        nameof(AutoCompleteListBox),
        typeof(double),
        typeof(Fonts),
        new PropertyMetadata(Velbebex.Services.Definitions.Fonts.AutoCompleteListBox));

    public static DependencyProperty AutoCompleteListBoxProperty = AutoCompleteListBoxKey.DependencyProperty;

    public double AutoCompleteListBox => (double)GetValue(AutoCompleteListBoxProperty);
}
