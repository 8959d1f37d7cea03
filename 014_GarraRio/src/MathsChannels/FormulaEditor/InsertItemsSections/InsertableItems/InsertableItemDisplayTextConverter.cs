/*
 * Turns an insertable-item view model into the text shown for it in a binding. It looks up the
 * item's resource id through a localizer resolved from the IoC container. It only works one way:
 * any other input and every convert-back call throw.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using Velbebex.MVVM.Resources;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;

namespace GarraRio.Wpf.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;

[SuppressMessage(Camelot.DotNetAnalysis.Categories.Others,
                 Camelot.DotNetAnalysis.CheckIds.O01_FixRedundantTypeDeclarations_ClassSealed,
                 Justification = "Required for data binding")]
internal sealed class InsertableItemDisplayTextConverter : IValueConverter
{
    /// <summary>
    /// Resolved once, when the converter instance is created, so every conversion by this instance
    /// shares the same localizer.
    /// </summary>
    private readonly Localizer? _localizer = global::Velbebex.MVVM.IoC.VelbebexIoC.Default.Resolve<Localizer>(global::Converters.StringTable.GetString(8576));

    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is InsertableItemViewModel vm)
        {
            return _localizer.GetString(vm.DisplayedTextResourceId);
        }

        // Any value that is not an InsertableItemViewModel, null included, fails the binding's
        // conversion instead of showing fallback text.
        throw new ArgumentException();
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        // Because of this, the converter only supports one-way bindings.
        throw new NotSupportedException();
    }
}
