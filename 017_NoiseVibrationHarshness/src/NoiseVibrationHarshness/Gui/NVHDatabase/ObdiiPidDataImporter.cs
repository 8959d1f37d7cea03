using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Velbebex.Automotive.OBD;
using Velbebex.Automotive.OBD.Commands;
using NoiseVibrationHarshness.Properties;

namespace NoiseVibrationHarshness.Gui.NVHDatabase
{
    /// <summary>
    /// Provides a number of methods to load and import OBDII PID data from an exported file.
    /// </summary>
    public class ObdiiPidDataImporter
    {
        private List<ObdiiBase<double>> libraryList;
        private List<ObdiiBase<double>> capturingList;

        /// <summary>
        /// Parsed once when the type is initialised; a malformed resource string fails then and not
        /// when the message is shown.
        /// </summary>
        private static readonly CompositeFormat Format1 = CompositeFormat.Parse(Resources.ObdiiPidDataImporter_ReportObdiiPidXmlNodeErrorsWhereDataIncludingThePidValueWasMissing_The_file_contained__0__additional_entries_where_details_including_the_PID_value_were_missing__These_entries_were_skipped_);
        private static readonly CompositeFormat Format2 = CompositeFormat.Parse(Resources.ObdiiPidDataImporter_ReportObdiiPidXmlNodeErrorToUser_);
        private static readonly CompositeFormat Format3 = CompositeFormat.Parse(Resources.ObdiiPidDataImporter_ReportObdiiPidXmlNodeErrorToUser_2);
        private static readonly CompositeFormat Format4 = CompositeFormat.Parse(Resources.ObdiiPidDataImporter_ReportObdiiPidXmlNodeErrorToUser_3);
        private static readonly CompositeFormat Format5 = CompositeFormat.Parse(Resources.ObdiiPidDataImporter_ReportObdiiPidXmlNodeErrorToUser_4);

        /// <summary>
        /// Initializes a new instance of the <see cref="ObdiiPidDataImporter"/> class.
        /// </summary>
        /// <param name="libraryList">The library list.</param>
        /// <param name="capturingList">The capturing list.</param>
        public ObdiiPidDataImporter(List<ObdiiBase<double>> libraryList, List<ObdiiBase<double>> capturingList)
        {
            // The lists are held by reference, and importing adds to and removes from the caller's
            // lists in place.
            this.libraryList = libraryList;
            this.capturingList = capturingList;
        }

        #region Static Methods

        /// <summary>
        /// Asks the user to resolve each conflict.
        /// </summary>
        /// <param name="conflicts">The conflicts.</param>
        /// <param name="userCancelled">if set to <c>true</c> [user cancelled].</param>
        public static void AskUserToResolveEachConflict(PidImportConflict[] conflicts, out bool userCancelled)
        {
            userCancelled = false;

            // Ask the user about how to resolve each conflict
            bool yesToAll = false;
            bool noToAll = false;

            for (int conflictIndex = 0; conflictIndex < conflicts.Length; conflictIndex++)
            {
                PidImportConflict currentConflict = conflicts[conflictIndex];

                ConflictDialogResponse userResponse;
                
                // Once YesToAll or NoToAll has been chosen, no more dialogs are shown and every
                // remaining conflict gets the same answer.
                if (!yesToAll && !noToAll)
                {
                    userResponse = PidImportConflictResolutionDialog.ShowDialog(currentConflict);
                }
                else userResponse = yesToAll ? ConflictDialogResponse.Yes : ConflictDialogResponse.No;

                switch (userResponse)
                {
                    // Cancel returns at once. Conflicts already answered keep their flags and the
                    // rest are untouched, so the caller must abandon the whole import.
                    case ConflictDialogResponse.Cancel:
                        userCancelled = true;
                        return;
                    // YesToAll and NoToAll are folded into plain Yes and No, so the checks below
                    // apply to the current conflict exactly as to the later ones.
                    case ConflictDialogResponse.YesToAll:
                        yesToAll = true;
                        userResponse = ConflictDialogResponse.Yes;
                        break;
                    case ConflictDialogResponse.NoToAll:
                        noToAll = true;
                        userResponse = ConflictDialogResponse.No;
                        break;
                }

                // A response other than Yes or No after folding leaves
                // ReplaceWithPidFromExportFile as it was.
                if (userResponse == ConflictDialogResponse.Yes)
                {
                    currentConflict.ReplaceWithPidFromExportFile = true;
                }

                if (userResponse == ConflictDialogResponse.No)
                {
                    currentConflict.ReplaceWithPidFromExportFile = false;
                }
            }
        }

        /// <summary>
        /// Removes the PIDs from list where the user has chosen to keep existing.
        /// </summary>
        /// <param name="conflicts">The conflicts.</param>
        /// <param name="loadedCustomPids">The loaded custom pids.</param>
        public static void RemovePidsFromListWhereTheUserHasChosenToKeepExisting(PidImportConflict[] conflicts,
                                                                                 List<ObdiiCustom> loadedCustomPids)
        {
            foreach (PidImportConflict conflict in conflicts)
            {
                // RemoveAll drops every loaded PID that IsDuplicate matches, so several loaded
                // entries tied to one conflict are removed together.
                if (conflict.KeepExistingPid) loadedCustomPids.RemoveAll(x => x.IsDuplicate(conflict.PidToPossiblyImport));
            }
        }

        /// <summary>
        /// Loads the exported pid library.
        /// </summary>
        /// <param name="filename">The filename.</param>
        /// <param name="encounteredNodeErrorDetails">The encountered node error details.</param>
        /// <returns>The loaded PID command list object, or <see langword="null"/> if there were problems
        /// finding PID data in the specified file.</returns>
        public static ObdiiCommandList? LoadExportedPidLibrary(string filename, out ObdiiPidXmlNodeErrorDetails[] encounteredNodeErrorDetails)
        {
            using FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read);
            // The using declaration closes the file when this returns, by which time
            // XmlDocument.Load has read all of it. FileShare.Read allows other readers but blocks
            // writers meanwhile.
            return LoadExportedPidLibrary(stream, out encounteredNodeErrorDetails);
        }

        /// <summary>
        /// Loads the exported pid library.
        /// </summary>
        /// <param name="stream">The stream.</param>
        /// <param name="encounteredNodeErrorDetails">An array of details to describe each of the XML errors.</param>
        /// <returns>The loaded PID command list object, or <see langword="null"/> if there were problems
        /// finding PID data in the specified file.</returns>
        public static ObdiiCommandList? LoadExportedPidLibrary(Stream stream, out ObdiiPidXmlNodeErrorDetails[] encounteredNodeErrorDetails)
        {
            encounteredNodeErrorDetails = Array.Empty<ObdiiPidXmlNodeErrorDetails>();

            XmlDocument doc = new XmlDocument();

            try
            {
                doc.Load(stream);
            }
            catch (XmlException)
            {
                // Malformed XML returns null with an empty error array, exactly like a missing
                // root element. Only XmlException is caught here; I/O errors while reading
                // propagate.
                return null;
            }

            // An absolute path, so the document's root element itself must carry this name.
            XmlNode? topmostNode = doc.SelectSingleNode("/velbebex_exported_ecu_messaging_configuration");

            ObdiiCommandList? list = null;

            if (topmostNode != null)
            {
                list = LoadExportedPidLibrary(topmostNode, out encounteredNodeErrorDetails);
            }

            return list;
        }

        /// <summary>
        /// Loads the exported PID library.
        /// </summary>
        /// <param name="xmlNode">The XML node containing the PID library information.</param>
        /// <param name="encounteredNodeErrorDetails">An array of details to describe each of the XML errors.</param>
        /// <returns>The loaded PID command list object, or <see langword="null"/> if there were problems
        /// finding PID data in the specified XML node.</returns>
        public static ObdiiCommandList? LoadExportedPidLibrary(XmlNode xmlNode,
                                                              out ObdiiPidXmlNodeErrorDetails[] encounteredNodeErrorDetails)
        {
            ObdiiCommandList? loadedObdiiCommandList = null;

            // The error array is never null, even when null is returned.
            encounteredNodeErrorDetails = [];

            // Checks the node's own name, so passing a child or a differently named node gives
            // null rather than a partial load.
            if (xmlNode.Name == "velbebex_exported_ecu_messaging_configuration")
            {
                // Only the first matching profile child is read; any later ones are ignored.
                XmlNode? relevantPart = xmlNode.SelectSingleNode("velbebex_obdii_pid_profile");

                if (relevantPart != null)
                {
                    loadedObdiiCommandList = new ObdiiCommandList();

                    // Only user-editable properties are taken from the file, and the error details
                    // come from that load.
                    encounteredNodeErrorDetails = loadedObdiiCommandList.LoadFromXml(relevantPart,
                                                                                     ObdiiPropertySet.UserEditableOnly);
                }
            }

            return loadedObdiiCommandList;
        }

        /// <summary>
        /// Shows the import dialog, allowing the user to select which file to load in.
        /// </summary>
        /// <param name="filename">The resulting filename.</param>
        public static DialogResult ShowImportDialog(out string filename)
        {
            using OpenFileDialog openFileDialog = new OpenFileDialog();

            openFileDialog.AddExtension = true;
            openFileDialog.AutoUpgradeEnabled = true;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = false;
            openFileDialog.DefaultExt = @"XML";
            openFileDialog.DereferenceLinks = true;
            openFileDialog.Filter = Resources.ObdiiControllerPopUpImportAndExportDialogFilter;
            openFileDialog.Title = Resources.ObdiiPidDataImporter_ShowImportDialog_Import_PID_configuration_data;
            // FilterIndex is 1-based, so 1 selects the first pair in the filter string.
            openFileDialog.FilterIndex = 1; // The default filter is the XML filter
            openFileDialog.Multiselect = false;
            openFileDialog.ReadOnlyChecked = false;
            openFileDialog.RestoreDirectory = false;
            openFileDialog.ShowHelp = false;
            openFileDialog.ShowReadOnly = false;
            openFileDialog.SupportMultiDottedExtensions = false;
            openFileDialog.ValidateNames = true;

            DialogResult dialogResult = openFileDialog.ShowDialog();
            // FileName is only meaningful when the returned result is OK.
            filename = openFileDialog.FileName;

            return dialogResult;
        }

        /// <summary>
        /// Keeps only first PID for any given pid value and formula.
        /// </summary>
        /// <param name="pids">The loaded PIDs.</param>
        /// <param name="discardedPids">The discarded pids.</param>
        public static ObdiiCustom[] KeepOnlyFirstPidForAnyGivenPidValueAndFormula(ObdiiCustom[] pids, out int discardedPids)
        {
            List<ObdiiCustom> finalCollection = new List<ObdiiCustom>(pids.Length);

            discardedPids = 0;

            for (int index = 0; index < pids.Length; index++)
            {
                ObdiiCustom current = pids[index];

                // The first PID wins and later duplicates are counted. With input A, B, A2, where
                // A2 duplicates A, the result is A, B and discardedPids is 1. Each PID is compared
                // with every kept one, so n PIDs take up to n*(n-1)/2 IsDuplicate calls.
                if (finalCollection.Any(x => current.IsDuplicate(x)))
                {
                    discardedPids++;
                    continue;
                }

                finalCollection.Add(current);
            }

            return finalCollection.ToArray();
        }

        #endregion
        #region Methods - Instance

        /// <summary>
        /// Executes the import process, including loading any files, resolving conflicts,
        /// and loading the specified new data into the library.
        /// </summary>
        /// <param name="userCancelledOrLoadingErrorOccurred">if set to <c>true</c> [user cancelled or loading error occurred].</param>
        public void Import(out bool userCancelledOrLoadingErrorOccurred)
        {
            userCancelledOrLoadingErrorOccurred = false;

            // Let the user select the file
            DialogResult importDialogResult = ShowImportDialog(out string filename);

            // Any result other than OK, including closing the dialog, counts as cancelled.
            if (importDialogResult != DialogResult.OK)
            {
                userCancelledOrLoadingErrorOccurred = true;
                return;
            }

            // Load the selected file
            ObdiiCommandList? loadedPidData = LoadExportedPidLibrary(filename, out ObdiiPidXmlNodeErrorDetails[] nodeErrorDetails);

            // Null means the file was not well-formed XML or lacked the expected root or profile
            // element.
            if (loadedPidData == null)
            {
                MessageBox.Show(Resources.ObdiiPidDataImporter_Import_Unable_to_load_selected_file_, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // report XML error issues
            ReportObdiiPidXmlNodeErrors(nodeErrorDetails, out userCancelledOrLoadingErrorOccurred);

            // Cancel in any warning dialog stops here, before either list is changed.
            if (userCancelledOrLoadingErrorOccurred)
            {
                return;
            }

            // Only ObdiiCustom entries are imported. The order of the filters below matters:
            // protected PIDs go first, then loaded entries that duplicate each other, so the user
            // is not asked twice about the same PID, and then entries equal to library entries, so
            // no dialog is shown for them.
            ObdiiCustom[] loadedPids = loadedPidData.OfType<ObdiiCustom>().ToArray();

            // Filter out any definitions that would conflict with PIDs in a read-only section
            loadedPids = FilterOutAnyPidsThatWouldConflictWithProtectedReadOnlyPids(loadedPids);

            // Retain only the first instance of any duplicated PIDs
            loadedPids = KeepOnlyFirstPidForAnyGivenPidValueAndFormula(loadedPids, out int discardedPids);

            // Filter out identical definitions
            loadedPids = FilterOutAnyPIdsThatAlreadyHaveIdenticalDefinitionsInTheLibraryOrCaptureLists(loadedPids);
            
            // Obtain a list of conflicts
            PidImportConflict[] conflictList = GetPidImportConflicts(loadedPids);
                
            // Ask the user about how to resolve each conflict
            AskUserToResolveEachConflict(conflictList, out userCancelledOrLoadingErrorOccurred);
                
            // Cancel in a conflict dialog stops before anything is imported, so both lists stay
            // unchanged.
            if (userCancelledOrLoadingErrorOccurred)
            {
                return;
            }

            // Load the relevant pid data configuration into the library
            ImportLoadedPidConfigurationData(loadedPids, conflictList);
        }

        /// <summary>
        /// Filters out any PIDs that already have identical definitions in the library list.
        /// </summary>
        /// <param name="pidsToFilter">The PIDs to filter.</param>
        /// <returns>The array containing the non-duplicate filter entries.</returns>
        public ObdiiCustom[] FilterOutAnyPIdsThatAlreadyHaveIdenticalDefinitionsInTheLibraryOrCaptureLists(ObdiiCustom[] pidsToFilter)
        {
            // Uses Equals, not IsDuplicate: only entries equal to a library entry are dropped,
            // while those that IsDuplicate matches but are not equal go on to conflict detection.
            return pidsToFilter.Where(x => libraryList.Any(x.Equals) == false).ToArray();
        }

        /// <summary>
        /// Filters out any PIDs that would conflict with PIDs in a read-only section.
        /// </summary>
        /// <param name="pidsToFilter">The PIDs to filter.</param>
        /// <returns>The array containing the non-duplicate filter entries.</returns>
        public ObdiiCustom[] FilterOutAnyPidsThatWouldConflictWithProtectedReadOnlyPids(ObdiiCustom[] pidsToFilter)
        {
            return pidsToFilter.Where(x => ProtectedPidDefinitionExistsThatConflictsWithThisOne(x) == false).ToArray();
        }

        /// <summary>
        /// Imports the loaded individual pid configuration data.
        /// </summary>
        /// <param name="loadedPids">The loaded pid data, which has already had any duplicates removed.</param>
        /// <param name="conflicts">The conflicts.</param>
        public void ImportLoadedPidConfigurationData(ObdiiCustom[] loadedPids, PidImportConflict[] conflicts)
        {
            // Copied into a new list because entries are removed; the caller's array is left
            // unchanged.
            List<ObdiiCustom> loadedPidList = loadedPids.ToList();

            RemovePidsFromListWhereTheUserHasChosenToKeepExisting(conflicts, loadedPidList);

            // Replacements from the conflict path always keep their place in the capture list as
            // well.
            ImportLoadedPidConfigurationData(loadedPidList, retainReplacedPidsLocation: true);
        }

        /// <summary>
        /// Imports the loaded individual pid configuration data.
        /// </summary>
        /// <param name="loadedPids">The loaded pid data, which has already had any duplicates removed.</param>
        /// <param name="retainReplacedPidsLocation">If set to <see langword="true"/>, the replaced PID data
        /// will also be put in the capture list if it replaced a PID there; the data is always
        /// added to the library list.</param>
        public void ImportLoadedPidConfigurationData(List<ObdiiCustom> loadedPids, bool retainReplacedPidsLocation = true)
        {
            foreach (ObdiiCustom loadedPid in loadedPids)
            {
                ImportLoadedPid(loadedPid, retainReplacedPidsLocation);
            }
        }

        /// <summary>
        /// Imports the loaded PID.
        /// </summary>
        /// <param name="loadedPid">The loaded pid.</param>
        /// <param name="retainReplacedPidsLocation">If set to <see langword="true" />, the replaced PID locations will
        /// be retained.</param>
        public void ImportLoadedPid(ObdiiCustom loadedPid, bool retainReplacedPidsLocation)
        {
            // Skip importing the loaded PID if it conflicts with an ELM_Read_Only PID
            if (ProtectedPidDefinitionExistsThatConflictsWithThisOne(loadedPid))
            {
                // The protected check is repeated here so direct callers of the list overloads get
                // the same protection as Import.
                return;
            }

            // Remove conflicts from logging LIST
            libraryList.RemoveAll(x => x.IsDuplicate(loadedPid));

            // Remove conflicts from CAPTURE LIST
            bool removedDuplicatesFromCaptureList = capturingList.RemoveAll(x => x.IsDuplicate(loadedPid)) > 0;

            // Add to logging LIST
            libraryList.Add((ObdiiCustom)loadedPid.DeepCopy());

            // If specified, make added elements available in both
            if (retainReplacedPidsLocation && removedDuplicatesFromCaptureList)
            {
                // Add the new item
                capturingList.Add((ObdiiCustom)loadedPid.DeepCopy());
            }
        }

        /// <summary>
        /// Gets PID import conflicts.
        /// </summary>
        /// <param name="loadedList">The loaded list.</param>
        public PidImportConflict[] GetPidImportConflicts(ObdiiCustom[] loadedList)
        {
            // Create a list to hold any conflicts
            List<PidImportConflict> conflicts = new List<PidImportConflict>();
            
            // Check for conflicts
            foreach (ObdiiCustom loadedPid in loadedList)
            {
                // The capture list is checked first, so a PID duplicated in both lists yields a
                // single ForCapturing conflict; ImportLoadedPid still removes the duplicates from
                // both lists when it is replaced.
                ObdiiCustom? captureConflict = null;

                // Check the capture lists
                if ((captureConflict = capturingList.OfType<ObdiiCustom>()
                                                    .FirstOrDefault(x => x.IsDuplicate(loadedPid))) is not null)
                {
                    // OfType skips entries that are not ObdiiCustom, so built-in commands in
                    // either list never produce a conflict here.
                    conflicts.Add(new PidImportConflict(loadedPid, captureConflict,
                                                        ExistingPidsLocation.ForCapturing));
                }
                else
                {
                    // Check the list
                    ObdiiCustom? libraryConflict;

                    if ((libraryConflict = libraryList.OfType<ObdiiCustom>()
                                                      .FirstOrDefault(x => x.IsDuplicate(loadedPid))) != null)
                    {
                        conflicts.Add(new PidImportConflict(loadedPid, libraryConflict,
                                                            ExistingPidsLocation.InPidListCollectionForLogging));
                    }
                }
            }

            // At most one conflict per loaded PID, in the order the PIDs were loaded.
            return conflicts.ToArray();
        }

        /// <summary>
        /// Determines whether a protected PID definition exists that conflicts with this one.
        /// </summary>
        /// <param name="obdiiCustom">The candidate custom PID.</param>
        /// <returns>
        ///   <see langword="true" /> if a PID conflicts with another protected PID; otherwise, <see langword="false" />.
        /// </returns>
        public bool ProtectedPidDefinitionExistsThatConflictsWithThisOne(ObdiiCustom obdiiCustom)
        {
            // PID 0x0D always counts as protected, whatever either list holds, so it can never be
            // imported or raise a conflict.
            if (obdiiCustom.Pid == 0x0D)
            {
                return true;
            }

            // Apart from that PID, a candidate also counts as protected when a library entry is
            // Equal to it, so ImportLoadedPid skips entries already present unchanged.
            return libraryList.Any(pid => pid.Equals(obdiiCustom));
        }

        /// <summary>
        /// Reports the obdii pid XML node errors.
        /// </summary>
        /// <param name="nodeErrorDetails">The node error details.</param>
        /// <param name="userCancel">if set to <see langword="true"/> the user triggered a cancel action.</param>
        private static void ReportObdiiPidXmlNodeErrorDetails(ObdiiPidXmlNodeErrorDetails nodeErrorDetails, out bool userCancel)
        {
            // If the error type matches none of the checks below, no dialog is shown and
            // userCancel is false.
            string? final = null;

            // Report no LIST PID
            if (nodeErrorDetails.Type == ObdiiCustomXmlErrorType.PidFormatError)
            {
                final = string.Format(CultureInfo.CurrentCulture, Format2, nodeErrorDetails.Pid);
            }

            // Report no CAPTURE LIST PID
            if (nodeErrorDetails.Type == ObdiiCustomXmlErrorType.PidToLarge)
            {
                final = string.Format(CultureInfo.CurrentCulture, Format3, nodeErrorDetails.Pid);
            }

            // Report missing PID
            if (nodeErrorDetails.Type == ObdiiCustomXmlErrorType.NullNodeValue && !string.IsNullOrEmpty(nodeErrorDetails.Pid))
            {
                // NullNodeValue errors with a PID are reported one by one here; those without a
                // PID are only counted in the summary.
                final = string.Format(CultureInfo.CurrentCulture, Format4, nodeErrorDetails.Pid);
            }

            // Handle missing formulae
            if (nodeErrorDetails.Type == ObdiiCustomXmlErrorType.FormulaSyntaxError)
            {
                final = string.Format(CultureInfo.CurrentCulture, Format5,
                                      nodeErrorDetails.Pid, nodeErrorDetails.Formula);
            }

            // Only a Cancel result cancels; OK continues to the next error.
            userCancel = final is not null && MessageBox.Show(final,
                                                              null,
                                                              MessageBoxButtons.OKCancel,
                                                              MessageBoxIcon.Warning) == DialogResult.Cancel;
        }

        /// <summary>
        /// Reports the obdii pid XML node errors where details including the PID value were missing.
        /// </summary>
        /// <param name="nodeErrorDetails">The node error details.</param>
        /// <param name="userCancel">if set to <see langword="true" /> the user triggered a cancel action.</param>
        private static void ReportObdiiPidXmlNodeErrorsWhereDataIncludingThePidValueWasMissing(ObdiiPidXmlNodeErrorDetails[] nodeErrorDetails, out bool userCancel)
        {
            // Count the entries that didn't have a PID value
            int countWithoutPidData = nodeErrorDetails.Count(x => x.Type == ObdiiCustomXmlErrorType.NullNodeValue && string.IsNullOrEmpty(x.Pid));

            // Count the entries that had a PID value, which have already been reported individually
            int countWithPidData = nodeErrorDetails.Count(x => x.Type == ObdiiCustomXmlErrorType.NullNodeValue && !string.IsNullOrEmpty(x.Pid));

            bool anyWithoutPidData = countWithoutPidData > 0;
            bool anyWithPidData = countWithPidData > 0;

            string? output = null;

            // The summary is shown only when entries without a PID exist. Its wording depends on
            // whether individual reports came first: "additional entry" after them, "single entry"
            // otherwise.
            if (anyWithPidData)
            {
                if (anyWithoutPidData)
                {
                    output = Resources.ObdiiPidDataImporter_ReportObdiiPidXmlNodeErrorsWhereDataIncludingThePidValueWasMissing_The_file_contained_1_additional_entry_where_details_including_the_PID_value_were_missing__This_entry_was_skipped_;

                    // For a count above one, Format1 carries the number. For example, 2 entries
                    // with a PID and 3 without show Format1 with 3.
                    if (countWithoutPidData != 1)
                    {
                        output = string.Format(CultureInfo.CurrentCulture, Format1, countWithoutPidData);
                    }
                }
            }
            else if (anyWithoutPidData)
            {
                output = Resources.ObdiiPidDataImporter_ReportObdiiPidXmlNodeErrorsWhereDataIncludingThePidValueWasMissing_The_file_contained_a_single_entry_where_details_including_the_PID_value_were_missing__This_entry_was_skipped_;

                if (countWithoutPidData != 1)
                {
                    output = string.Format(CultureInfo.CurrentCulture, Format1, countWithoutPidData);
                }
            }

            userCancel = false;

            if (output is not null)
            {
                userCancel = MessageBox.Show(output, null, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel;
            }
        }

        /// <summary>
        /// Reports the obdii pid XML node errors.
        /// </summary>
        /// <param name="nodeErrorDetails">The node error details.</param>
        /// <param name="userCancel">if set to <see langword="true" /> the user triggered a cancel action.</param>
        private static void ReportObdiiPidXmlNodeErrors(ObdiiPidXmlNodeErrorDetails[] nodeErrorDetails, out bool userCancel)
        {
            userCancel = false;

            // Loop through each and handle the special cases first
            foreach (ObdiiPidXmlNodeErrorDetails nodeError in nodeErrorDetails)
            {
                // Errors are shown one after another; Cancel stops the remaining dialogs and skips
                // the summary.
                ReportObdiiPidXmlNodeErrorDetails(nodeError, out userCancel);

                if (userCancel)
                {
                    return;
                }
            }

            // The summary runs only after every individual report was acknowledged.
            ReportObdiiPidXmlNodeErrorsWhereDataIncludingThePidValueWasMissing(nodeErrorDetails, out userCancel);
        }
        #endregion
    }
}
