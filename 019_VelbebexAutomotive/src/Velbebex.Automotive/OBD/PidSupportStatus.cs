/*
 * Three-state PID support, where Unknown is 0 and so is the default.
 */
namespace Velbebex.Automotive.OBD;

public enum PidSupportStatus
{
    Unknown,
    DoesntSupport,
    Supports
}
