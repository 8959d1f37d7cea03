/*
 * Decodes the Mode 1 vehicle-speed reply by putting the first data byte into an expression
 * compiled from Formula. With kilometres per hour the byte passes through unchanged; with any
 * other unit it is multiplied by 0.62.
 */
using System.Globalization;
using TorleLia.BrivaVik.Core.Units;

namespace Velbebex.Automotive.OBD.Commands;

public class ObdiiVehicleSpeed : ObdiiBase<double>
{
    public const double MaxSpeed = 255d;

    public ObdiiVehicleSpeed(BrivaVik.Units.UnitBase units) : base(units)
    {
        Context.Variables["pid"] = 1;
    }

    public override uint TimeoutInMilliseconds => 125U;
    public override ObdiiMode TestMode => ObdiiMode.ShowCurrentData;
    public override byte Pid => (byte)0x0D;
    public override string Name => "Vehicle Speed";
    public override string Formula => Units.Name == RoadSpeedUnits.Kph.Name
        ? "A            km/h"
        : "A * " + 0.62d.ToString(CultureInfo.InvariantCulture);

    public override void InterpretRawResponseData(ReadOnlySpan<byte> response)
    {
        // Index 2 skips the two header bytes before the data byte.
        Context.Variables["A"] = (int)response[2];

        // Splitting on a double space drops the unit text, so "A            km/h" compiles as just
        // "A". The mile formula has no double space and compiles whole, so a byte of 100 gives 62.
        GenericExpression = Context.CompileGeneric<double>(Formula.Split(new[] { "  " }, StringSplitOptions.None)[0]);

        Result = GenericExpression.Evaluate();
    }

    public override bool Equals(object? obj) => obj is ObdiiVehicleSpeed && Pid == (byte)ObdiiPid.Vehicle_Speed;

    public override int GetHashCode() => 248 + Pid.GetHashCode();
}
