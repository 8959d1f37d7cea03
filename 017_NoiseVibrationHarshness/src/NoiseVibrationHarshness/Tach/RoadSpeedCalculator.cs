/*
 * Converts between engine rpm, road speed and transmission gear for the vehicle held by a
 * VibrationController. The constructor keeps the first wheel vibration of order 1.0, which
 * WheelFrequency and CalculateRoadSpeedInMph use to go from rpm and gear to wheel frequency and
 * speed. In the other direction, GearRatio turns rpm and road speed into an overall ratio using
 * wheel circumference and the axle ratio, and CalculateGear then matches that ratio against the
 * transmission's list of gear ratios.
 */
using System.Collections.Generic;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using TorleLia.BrivaVik.Core.Units;
using static Velbebex.Automotive.ExtensionMethods;

namespace NoiseVibrationHarshness.Tach;

public class RoadSpeedCalculator
{
    public const int FeetInMile = 5280;
    readonly VibrationController _vibrationController;
    readonly WheelVibration _wheelVibration;

    public RoadSpeedCalculator(VibrationController vibrationController)
    {
        _vibrationController = vibrationController!;

        foreach (var vibration in _vibrationController.AllVibrations())
        {
            if (vibration is not WheelVibration wheelVibration) continue;

            if (wheelVibration.Order != 1.0) continue;

            _wheelVibration = wheelVibration;

            break;
        }
    }

    /// <summary>
    /// With engine Position 0, DifferentialRatio is used when rear wheels are driven; with any
    /// other position, it is used when front wheels are driven; otherwise FinalDriveRatio1to4 is
    /// used.
    /// </summary>
    static double DifferentialRatioToUse(IPowertrain powertrain)
        => powertrain.Engine.Position == 0
            ? powertrain.Transmission.DriveType.RearWheelsAreDriven() ? powertrain.Transmission.DifferentialRatio : powertrain.Transmission.FinalDriveRatio1to4
            : powertrain.Transmission.DriveType.FrontWheelsAreDriven() ? powertrain.Transmission.DifferentialRatio : powertrain.Transmission.FinalDriveRatio1to4;

    /// <summary>
    /// Returns a 1-based gear. For ratios 3.0 and 2.0 the margin is 0.25, so a ratio of 2.9 gives
    /// gear 1 and 2.1 gives gear 2.
    /// </summary>
    public static bool CalculateGear(IList<double> gearRatios, double ratio, out int gear)
    {
        double margin;

        // The search stops at the first later entry that is not positive, so trailing zero ratios
        // are never considered.
        for (var index = 0; index < gearRatios.Count - 1 && gearRatios[index + 1] > 0; index++)
        {
            if (ratio > gearRatios[index])
            {
                if (index + 1 == gearRatios.Count - 1) break;

                continue;
            }

            margin = (gearRatios[index] - gearRatios[index + 1]) / 4;

            if (gearRatios[index] - ratio < margin)
            {
                gear = index + 1;

                return true;
            }

            if (ratio - gearRatios[index + 1] < margin)
            {
                gear = index + 2;

                return true;
            }
        }

        gear = 0;

        return false;
    }

    public static void CalculateGearRatio(double rpm, VehicleSpeed roadSpeed, double circumference, double finalAxleRatio, out double gearRatio)
    {
        // Zero speed yields ratio 0 rather than dividing by a zero frequency.
        if (roadSpeed.Value.Equals(0))
        {
            gearRatio = 0;
            return;
        }

        var roadSpeedInMph = roadSpeed.Units.Name == RoadSpeedUnits.Kph.Name ? roadSpeed.Value.ConvertKphToMph() : roadSpeed.Value;
        // Miles per minute times feet per mile, divided by circumference, gives wheel revolutions
        // per minute: 60 mph on a 5.28 ft wheel gives 1000, so 3000 rpm with axle ratio 3.0 gives
        // ratio 1.0.
        var frequency = roadSpeedInMph / 60d * FeetInMile / circumference;
        gearRatio = rpm / (frequency * finalAxleRatio);
    }

    public static bool GearRatio(double rpm, VehicleSpeed roadSpeed, out int gear, double circumference, double finalAxleRatio, IList<double> gearRatios)
    {
        // Zero speed reports no gear rather than matching the zero ratio.
        if (roadSpeed.Value.Equals(0))
        {
            gear = 0;
            return false;
        }

        CalculateGearRatio(rpm, roadSpeed, circumference, finalAxleRatio, out var ratio);

        return CalculateGear(gearRatios, ratio, out gear);
    }

    public double CalculateRoadSpeedInMph(double rpm, int gear)
    {
        var circumference = _vibrationController.RelevantWheelCircumferenceForTransmissionDriveType;

        // A fixed 60 is passed as the road speed argument, and the wheel frequency is scaled by
        // circumference over feet per mile.
        return WheelFrequency(rpm, 60d, gear) * circumference / FeetInMile;
    }

    public double WheelFrequency(double rpm, double roadSpeed, int gear) => _wheelVibration.Calculate(rpm, roadSpeed, gear) * 60;

    /// <summary>
    /// Takes circumference, axle ratio and gear list from the controller's powertrain for the
    /// static overload.
    /// </summary>
    public bool GearRatio(double rpm, VehicleSpeed roadSpeed, out int gear)
    {
        var circumference = _vibrationController.RelevantWheelCircumferenceForTransmissionDriveType;
        var differentialRatio = DifferentialRatioToUse(_vibrationController.Powertrain);
        var gearRatios = _vibrationController.Powertrain.Transmission.GearRatios;

        return GearRatio(rpm, roadSpeed, out gear, circumference, differentialRatio, gearRatios);
    }
}
