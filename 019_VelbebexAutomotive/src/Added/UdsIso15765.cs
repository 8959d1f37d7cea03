using System;
using Velbebex.Automotive.OBD.Commands;
using Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices;

namespace Velbebex.Automotive.OBD.J2534.Protocols;

// The other half of UdsIso15765: what an evaluated DID value becomes.
public partial class UdsIso15765
{
    /// <summary>
    /// A text value (type "string") is kept as the VIN when it is a valid one; a number becomes an OBD value
    /// named and scaled as the DID definition says.
    /// </summary>
    private static ObdiiBase<double>? TrySaveVinAndOrGetObdValue(EvaluatedDidResponse evaluationResult,
        ValueInDidResponse valueInDidResponse, ref string vin)
    {
        if (evaluationResult.Value is string)
        {
            string? saneVin = TryGettingSaneVinFrom(evaluationResult);
            if (saneVin is not null)
            {
                vin = saneVin;
            }

            return null;
        }

        return new DidValue(valueInDidResponse, evaluationResult.AsNumericValue);
    }

    /// <summary>The numeric value of a DID, published like an OBD PID value.</summary>
    public sealed class DidValue : ObdiiBase<double>
    {
        private readonly ValueInDidResponse _valueInDidResponse;

        internal DidValue(ValueInDidResponse valueInDidResponse, double value)
            : base(new BrivaVik.Units.UnitBase(valueInDidResponse.Units))
        {
            _valueInDidResponse = valueInDidResponse;
            Result = value;
        }

        public override ObdiiMode TestMode => ObdiiMode.ShowCurrentData;

        public override byte Pid => 0;

        public override uint TimeoutInMilliseconds => 125U;

        public override string Name => _valueInDidResponse.Name;

        public override string Formula => _valueInDidResponse.AdvancedFormula ?? string.Empty;

        public override void InterpretRawResponseData(ReadOnlySpan<byte> response)
        {
            EvaluatedDidResponse evaluated = _valueInDidResponse.EvaluateDidResponse(response.ToArray());
            if (evaluated.EvaluatedSuccessfully)
            {
                Result = evaluated.AsNumericValue;
            }
        }
    }
}
