/*
 * Supplies the texts for adding or editing an OBD PID. FoundDuplicate checks a custom PID against
 * the existing ones.
 */
using Velbebex.Automotive.OBD.Commands;

namespace NoiseVibrationHarshness.Gui.NVHDatabase.ObdPidLibrary;

public interface IAddEditBehaviour
{
    string Title { get; }

    string Pid { get; }

    string Description { get; }

    string Formula { get; }

    string Units { get; }

    bool FoundDuplicate(ObdiiCustom pid);
}
