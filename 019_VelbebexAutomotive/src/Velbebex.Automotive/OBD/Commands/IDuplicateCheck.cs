/*
 * Contract for deciding whether the given PID request counts as a duplicate.
 */
namespace Velbebex.Automotive.OBD.Commands;

public interface IDuplicateCheck
{
    bool IsDuplicate(IObdiiPidLowerRequest pid);
}
