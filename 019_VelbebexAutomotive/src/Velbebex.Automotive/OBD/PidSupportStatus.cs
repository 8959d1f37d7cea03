namespace Velbebex.Automotive.OBD;

public enum PidSupportStatus
{
    Unchecked,
    NotSupported,
    Supported
}
