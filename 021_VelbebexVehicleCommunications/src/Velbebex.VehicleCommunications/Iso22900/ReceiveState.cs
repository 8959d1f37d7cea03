/// <summary>
/// The struct types of a struct field ComParam (T_PDU_CPST).
/// </summary>
internal enum ReceiveState : uint
{
    SESSION_TIMING_PARAMS = 0x00000001,
    ACCESS_TIMING_PARAMS = 0x00000002,
    TLS_VEC_CIPHER = 0x00000003,
}
