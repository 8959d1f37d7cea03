namespace Velbebex.Automotive.OBD.J2534.WwhObd;

public enum DidSupport
{
    Unconfirmed,
    Supported,
    NotSupported,
}
