/*
 * Provides add-mode values for a custom OBD PID editor: a localized title, empty fields, and a
 * duplicate check against the capturing and library lists.
 */
using System.Collections.Generic;
using System.Linq;
using Velbebex.Automotive.OBD.Commands;
using NoiseVibrationHarshness.Properties;

namespace NoiseVibrationHarshness.Gui.NVHDatabase.ObdPidLibrary;

public class AddBehaviour : IAddEditBehaviour
{
    private readonly List<ObdiiBase<double>> ObdiiList;
    private readonly List<ObdiiBase<double>> LibraryList;

    public AddBehaviour(List<ObdiiBase<double>> libraryList, List<ObdiiBase<double>> capturingList)
    {
        LibraryList = libraryList;
        ObdiiList = capturingList;
        // Fields start blank, never null, in add mode.
        Pid = Description = Formula = Units = string.Empty;
    }

    public string Title => Resources.AddBehaviour_Title_Add_PID;
    public string Pid { get; private set; }
    public string Description { get; private set; }
    public string Formula { get; private set; }
    public string Units { get; private set; }


    public bool FoundDuplicate(ObdiiCustom pid)
    {
        // Union with the comparer removes entries it deems equal, then each remaining entry tests
        // the new PID.
        return ObdiiList.Union(LibraryList, new PidDuplicateEqualityComparer())
            .Any(d => d.IsDuplicate((IObdiiPidLowerRequest)pid));
    }
}
