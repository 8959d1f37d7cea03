/*
 * Records one clash found while importing PIDs: the incoming PID, the existing PID it may
 * overwrite, where that existing PID is stored, and the choice between them.
 */
using Velbebex.Automotive.OBD.Commands;

namespace NoiseVibrationHarshness.Gui.NVHDatabase
{
    public class PidImportConflict
    {
        private ObdiiCustom _pidToPossiblyImport;

        private ObdiiCustom _pidToPossiblyReplace;

        private ExistingPidsLocation _existingPidsLocation;

        private bool _replaceWithPidFromExportFile;

        /// <summary>
        /// The choice is not a parameter, so a new conflict starts with the replace flag false,
        /// which means the existing PID is kept.
        /// </summary>
        public PidImportConflict(ObdiiCustom pidToPossiblyImport, ObdiiCustom pidToPossiblyReplace, ExistingPidsLocation existingPidsLocation)
        {
            _pidToPossiblyImport = pidToPossiblyImport;
            _pidToPossiblyReplace = pidToPossiblyReplace;
            _existingPidsLocation = existingPidsLocation;
        }

        public ObdiiCustom PidToPossiblyImport
        { get { return _pidToPossiblyImport; } set { _pidToPossiblyImport = value; } }

        public ObdiiCustom PidToPossiblyReplace
        { get { return _pidToPossiblyReplace; } set { _pidToPossiblyReplace = value; } }

        /// <summary>
        /// Only the constructor sets this, so the location stays fixed even though both PIDs can be
        /// swapped later.
        /// </summary>
        public ExistingPidsLocation ExistingPidsLocation
        { get { return _existingPidsLocation; } private set { _existingPidsLocation = value; } }

        public bool ReplaceWithPidFromExportFile
        { get { return _replaceWithPidFromExportFile; } set { _replaceWithPidFromExportFile = value; } }

        /// <summary>
        /// Computed from the replace flag instead of stored, so the two answers can never disagree.
        /// </summary>
        public bool KeepExistingPid
        { get { return !_replaceWithPidFromExportFile; } }
    }
}
