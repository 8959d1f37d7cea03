/*
 * Contract for a PID range with Min and Max bounds and a membership test.
 */
namespace Velbebex.Automotive.OBD.Commands;

public interface IPidRange
{
    int Min { get; }

    int Max { get; }

    bool Contains(int pid);
}
