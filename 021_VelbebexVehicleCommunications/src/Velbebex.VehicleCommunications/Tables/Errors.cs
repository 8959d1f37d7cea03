/// <summary>
/// Messages of the errors the application raises around the D-PDU API.
/// </summary>
internal static class Errors
{
    internal const string PDU_STATUS_ERR_NOMEMORY = "The data does not fit the buffer that was allocated for it.";
}
