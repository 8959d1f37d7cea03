/*
 * Localizes a title whose resource key depends on both the bound VehicleType and a
 * ConverterParameter naming the field: mileage, running time or registration mark. Convert stores
 * the vehicle type in an instance field, the switch picks a helper for the parameter, and the
 * helper reads that field to choose between the light-duty diesel key and the general key. The
 * chosen key goes to a Localizer resolved once for the class.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Velbebex.Automotive.VehicleDetails.Models;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;

namespace GarraRio.Wpf.Helpers.Converters;

internal sealed class VehicleTypeToTitleConverter : IValueConverter
{
    #region Fields   ===========================================================
    /// <summary>
    /// Static, so one Localizer, resolved by the vehicle details resource type, serves every
    /// converter instance.
    /// </summary>
    private static readonly Localizer Localizer = VelbebexIoC.Default.Resolve<Localizer>(Resources.VehicleDetailsResourceType);
    /// <summary>
    /// Written at the start of each Convert call and read by the title helpers, so it only carries
    /// the value within one call.
    /// </summary>
    private VehicleType _vehicleType;
    #endregion

    #region Public methods   ===================================================
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        string resource;

        // A null value or parameter returns null before the field is touched.
        if (value is null) return null;
        if (parameter is null) return null;

        // Direct cast: a non-null value that is not a VehicleType throws InvalidCastException.
        _vehicleType = (VehicleType) value;

        switch (parameter as string)
        {
            case VehicleTypeToTitleConverterParameter.Mileage:
                resource = MileageTitle();
                break;

            case VehicleTypeToTitleConverterParameter.RunningTime:
                resource = RunningTimeTitle();
                break;

            case VehicleTypeToTitleConverterParameter.VehicleRegMark:
                resource = VehicleRegistrationMarkTitle();
                break;

            // Unknown parameter strings, and non-string parameters (as string gives null), land
            // here and ask the localizer for an empty key.
            default:
                resource = string.Empty;
                break;
        }

        return Localizer.GetString(resource);
    }

    public object ConvertBack(
        object value,
        Type targetType,
        object parameter,
        CultureInfo culture) => throw new NotImplementedException();
    #endregion

    #region Private methods   ==================================================
    /// <summary>
    /// Light_Duty_Diesel selects the Dmio key; every other vehicle type shares the Mio key, as in
    /// the two helpers below.
    /// </summary>
    private string MileageTitle()
        => _vehicleType == VehicleType.Light_Duty_Diesel
            ? Resources.ResVelbebexDmioViewModel_Mileage_km
            : Resources.ResVelbebexMioViewModel_Mileage_Km;

    private string RunningTimeTitle()
        => _vehicleType == VehicleType.Light_Duty_Diesel
            ? Resources.ResVelbebexDmioViewModel_RunningTime_h
            : Resources.ResVelbebexMioViewModel_RunningTime_h;

    private string VehicleRegistrationMarkTitle()
        => _vehicleType == VehicleType.Light_Duty_Diesel
            ? Resources.ResVelbebexDmioViewModel_VehicleRegistrationMark
            : Resources.ResVelbebexMioViewModel_VehicleRegistrationMark;
    #endregion
}
