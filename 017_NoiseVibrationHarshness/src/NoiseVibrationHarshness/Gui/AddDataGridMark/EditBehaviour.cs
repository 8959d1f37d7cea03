/*
 * Supplies the values an edit form shows for a custom OBD PID. The constructor copies the PID's
 * number, name, formula and unit symbol into string properties. FoundDuplicate then checks a
 * candidate PID against the merged capturing and library lists, skipping entries that match the
 * PID being edited.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NoiseVibrationHarshness.Properties;
using Velbebex.Automotive.OBD.Commands;

namespace NoiseVibrationHarshness.Gui.NVHDatabase.ObdPidLibrary
{
    public class EditBehaviour : IAddEditBehaviour
    {
        private readonly ObdiiCustom customPid;
        private readonly List<ObdiiBase<double>> libraryList;
        private readonly List<ObdiiBase<double>> capturingList;
        private string pid;
        private string description;
        private string formula;
        private string units;

        public EditBehaviour(ObdiiCustom customPid, List<ObdiiBase<double>> libraryList,
            List<ObdiiBase<double>> capturingList)
        {
            this.customPid = customPid;
            this.libraryList = libraryList;
            this.capturingList = capturingList;
            // The single PID byte becomes two hex digits, so a PID of 12 becomes "0C".
            pid = BitConverter.ToString(new[] {this.customPid.Pid});
            description = this.customPid.Name;
            formula = this.customPid.Formula;
            units = this.customPid.Units.Symbol;
        }

        public string Title => Resources.EditBehaviour_Title_Edit_PID;

        public string Pid
        {
            get { return pid; }
            private set { pid = value; }
        }

        public string Description
        {
            get { return description; }
            private set { description = value; }
        }

        public string Formula
        {
            get { return formula; }
            private set { formula = value; }
        }

        public string Units
        {
            get { return units; }
            private set { units = value; }
        }

        public bool FoundDuplicate(ObdiiCustom pid)
        {
            // Union merges the two lists and drops entries the comparer treats as equal. Excluding
            // matches of the edited PID stops it counting as a duplicate of itself. The parameter
            // pid hides the string field of the same name.
            return capturingList.Union(libraryList, new PidDuplicateEqualityComparer())
                .Where(a => a.IsDuplicate(customPid) == false)
                .Any(a => a.IsDuplicate(pid));
        }
    }
}
