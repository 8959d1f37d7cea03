namespace Velbebex.VehicleCommunications.Iso22900;

/// <summary>
/// An entry of a struct field ComParam (PDU_PT_STRUCTFIELD).
/// </summary>
public interface ITimingData
{
}
