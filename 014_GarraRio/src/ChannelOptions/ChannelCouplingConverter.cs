using System.Globalization;
using System.Windows.Data;
using Velbebex.Interfaces.DalDefinitions;

namespace GarraRio.Wpf.ChannelOptions;

/// <summary>
/// Converter for the channel coupling option.
/// </summary>
internal sealed class ChannelCouplingConverter: IValueConverter
{
    /// <summary>
    /// Converter method turning a channel coupling into its display text.
    /// </summary>
    /// <param name="value">Bound items.</param>
    /// <param name="targetType">Targeted type of value.</param>
    /// <param name="parameter">Additional parameters.</param>
    /// <param name="culture">Culture of the converter method.</param>
    public Object Convert(Object? value, Type targetType, Object parameter, CultureInfo culture)
    {
        // A null or non-Coupling value becomes default(Coupling), the zero value, and goes through
        // the switch like any other value.
        var coupling = (value as Coupling?).GetValueOrDefault();
        switch (coupling)
        {
            case Coupling.AcWithCapacitance1MΩ:
                return "AC, 1 MΩ";
            case Coupling.AcTerminated:
                return "AC, 50 Ω";
            case Coupling.DcTerminated:
                return "DC, 50 Ω";
            case Coupling.DcWithDcPath1MΩ:
                return "DC, 1 MΩ";
            case Coupling.DcWithAcPath1MΩ:
                return "DC with AC path, 1 MΩ";
        }

        // Any coupling not listed above, including undefined enum values, shows the same text as
        // DcWithDcPath1MΩ.
        return "DC, 1 MΩ";
    }
    
    /// <summary>
    /// Backwards converter method.
    /// </summary>
    /// <param name="value">Monitored displayed value.</param>
    /// <param name="targetType">The target type.</param>
    /// <param name="parameter">additional parameters.</param>
    /// <param name="culture">Culture of the converter method.</param>
    /// <exception cref="NotSupportedException">Backwards conversion is not supported.</exception>
    public Object? ConvertBack(Object? value, Type targetType, Object? parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }    
}
