/*
 * Handles the form's export and save commands for the active plug-in. Each command checks that a
 * plug-in is selected. It then fills a shared save or export dialog with a start folder from
 * ReadLastDirectory and a generated default name, shows the dialog, and passes the chosen path to
 * the plug-in's exporter, the signal writers or SavePdDataFile. ExportFileMenuClick and
 * SaveDataFile restore in their finally blocks the cursor they captured, after the writing steps
 * have switched to a wait cursor. A forced save skips both dialogs, writes straight into the last
 * folder and restarts capture on a vibration analyser plug-in.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Saving;
using MelnoZa.Common.Security;
using HellCat.Properties;
using Velbebex;
using Velbebex.Common;
using Velbebex.Common.Controls;
using Velbebex.Common.Dal;
using Velbebex.Devices;
using Velbebex.WebServices;
using BrivaVik.Signals;

namespace MelnoZa
{
    public partial class MainForm : Form, IFileSavable
    {
        /// <summary>
        /// Field separator passed to SignalExport.ToDelimitedTextFile whenever a signal is written
        /// as delimited text instead of in the native signal format.
        /// </summary>
        private const char ExportDelimiter = ',';

        /// <summary>
        /// With no plug-in this logs, warns and exits the application. Otherwise it opens the
        /// export dialog only when the plug-in reports file export support, and just logs when it
        /// does not.
        /// </summary>
        private void ExportFileMenuClick(object sender, EventArgs e)
        {
            // Captured so the finally block can put it back, since ExportFileWithDialog sets a
            // wait cursor and leaves it set.
            var cursor = this.Cursor;

            try
            {
                if (this.plugIn == null)
                {
                    Tracer.WriteInfo(Resources.MainForm_SaveFileNoPlugin_NotApplicablePlugin,
                        string.Empty, true, false, nameof(ExportFileMenuClick),
                        "AltaVan.cs", 1082);
                    MessageBox.Show(Resources.LocalizedString099(),
                        string.Concat(Application.ProductName, StringResources.GetString(43476), this.ApplicationTitleSuffix),
                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Application.Exit();
                    // Returns after Exit so nothing below touches the null plug-in.
                    return;
                }
                else if (this.plugIn.FileExportSupport.ExportSupported)
                {
                    this.ExportFileWithDialog();
                }
                else
                {
                    Tracer.WriteInfo(Resources.NoExportToFile_NotApplicablePlugin,
                        string.Empty, true, false, nameof(ExportFileMenuClick),
                        "AltaVan.cs", 1094);
                }
            }
            finally
            {
                this.Cursor = cursor;
            }
        }

        private static bool HasExtension(string path, string extension)
        {
            // Compares the text after the last dot, ignoring case: for "C:\data\run.CSV" and "csv"
            // it takes "CSV" and returns true. With no dot, LastIndexOf gives -1, so the whole
            // path is compared.
            return path.Substring(path.LastIndexOf('.') + 1).Equals(extension, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Takes one of three routes. A plug-in that exports signals supplies an array, which is
        /// written to a one-signal or many-signal file. Otherwise a plug-in with a single Signal
        /// has that one signal saved, and a plug-in with neither returns quietly. In every route
        /// the chosen extension decides between the native Signal.Save format and comma-delimited
        /// text.
        /// </summary>
        private void ExportSignals()
        {
            if (this.plugIn == null)
            {
                throw new InvalidOperationException(StringResources.GetString(43398));
            }

            this.SaveDialog.Title = this.ExportDialogTitle;
            var now = DateTime.Now;
            this.SaveDialog.InitialDirectory = this.ReadLastDirectory();
            // The default name is the current time, formatted with the invariant culture, followed
            // by a separator string and the plug-in descriptor name. GetUniqueFileName then turns
            // it into the name offered in the start folder.
            var baseName = string.Concat(now.ToString(StringResources.GetString(43417), CultureInfo.InvariantCulture),
                StringResources.GetString(43422), this.plugIn.Descriptor.Name);

            if (this.plugIn.SignalExportSupported)
            {
                var signals = this.plugIn.ExportSignal();
                // A null array and an empty array get the same message and return.
                if (signals == null || signals.Length == 0)
                {
                    MessageBox.Show(Resources.LocalizedString119(), Application.ProductName);
                    return;
                }

                this.statusLabel.Text = Resources.LocalizedString034();
                // Reset before writing; the completion status below is shown only if LoadCancelled
                // is still false afterwards.
                this.LoadCancelled = false;

                // Exactly one signal gets the single-signal filter and extension; two or more get
                // the multi-signal ones.
                if (signals.Length == 1)
                {
                    this.SaveDialog.Filter = StringResources.GetString(43424);
                    this.SaveDialog.DefaultExt = StringResources.GetString(43586);
                    this.SaveDialog.FileName = this.GetUniqueFileName(this.SaveDialog.InitialDirectory, baseName,
                        this.SaveDialog.DefaultExt);

                    if (this.SaveDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        var path = this.SaveDialog.FileName;
                        this.Cursor = Cursors.WaitCursor;
                        // Lets the wait cursor and status text repaint before the write blocks the
                        // UI thread.
                        Application.DoEvents();

                        // A path ending in this extension is saved in the native format; any other
                        // extension is written as comma-delimited text.
                        if (HasExtension(path, StringResources.GetString(43453)))
                        {
                            Signal.Save(path, signals[0]);
                        }
                        else
                        {
                            // The delimited writer takes Signal1 instances, so the signal is cast
                            // and wrapped in a one-element array.
                            SignalExport.ToDelimitedTextFile(path, ExportDelimiter, new[] { (Signal1)signals[0] });
                        }
                    }
                }
                else
                {
                    this.SaveDialog.Filter = StringResources.GetString(43594);
                    this.SaveDialog.DefaultExt = StringResources.GetString(43632);
                    this.SaveDialog.FileName = this.GetUniqueFileName(this.SaveDialog.InitialDirectory, baseName,
                        this.SaveDialog.DefaultExt);

                    if (this.SaveDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        var path = this.SaveDialog.FileName;
                        this.Cursor = Cursors.WaitCursor;
                        Application.DoEvents();

                        if (HasExtension(path, StringResources.GetString(43624)))
                        {
                            Signal.Save(path, signals);
                        }
                        else
                        {
                            // Each element is cast, in the same order, into a new Signal1 array
                            // for the delimited writer.
                            var converted = new Signal1[signals.Length];
                            for (var i = 0; i < signals.Length; i++)
                            {
                                converted[i] = (Signal1)signals[i];
                            }

                            SignalExport.ToDelimitedTextFile(path, ExportDelimiter, converted);
                        }
                    }
                }

                if (!this.LoadCancelled)
                {
                    this.statusLabel.Text = Resources.LocalizedString025();
                }

                // Returning here keeps plug-ins that export arrays out of the single Signal route
                // below.
                return;
            }

            // A plug-in that supports neither signal export nor a single signal leaves without any
            // message.
            if (!this.plugIn.SignalSupported)
            {
                return;
            }

            if (this.plugIn.Signal == null)
            {
                MessageBox.Show(Resources.LocalizedString119(),
                    string.Concat(Application.ProductName, StringResources.GetString(43643), this.ApplicationTitleSuffix),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            this.statusLabel.Text = Resources.LocalizedString034();
            this.LoadCancelled = false;
            // Uses the same filter and extension as the one-element array case above.
            this.SaveDialog.Filter = StringResources.GetString(43424);
            this.SaveDialog.DefaultExt = StringResources.GetString(43586);
            this.SaveDialog.FileName = this.GetUniqueFileName(this.SaveDialog.InitialDirectory, baseName,
                this.SaveDialog.DefaultExt);

            if (this.SaveDialog.ShowDialog(this) == DialogResult.OK)
            {
                var path = this.SaveDialog.FileName;
                this.Cursor = Cursors.WaitCursor;
                Application.DoEvents();

                if (HasExtension(path, StringResources.GetString(43453)))
                {
                    Signal.Save(path, this.plugIn.Signal);
                }
                else
                {
                    SignalExport.ToDelimitedTextFile(path, ExportDelimiter, new[] { (Signal1)this.plugIn.Signal });
                }
            }

            if (!this.LoadCancelled)
            {
                this.statusLabel.Text = Resources.LocalizedString025();
            }
        }

        /// <summary>
        /// Export plug-in data to a file chosen by the user
        /// </summary>
        /// <exception cref="InvalidOperationException"></exception>
        private void ExportFileWithDialog()
        {
            if (this.plugIn == null)
            {
                throw new InvalidOperationException("No plug-in selected");
            }

            // The format list is taken from the same exporter that supplies the filter, because
            // the selected filter index is mapped back onto that list after the dialog closes.
            this.ExportDialog.Title = this.ExportDialogTitle;
            var exportFile = this.plugIn.FileExportSupport;
            var filter = exportFile.GetSaveDialogFilter();

            this.ExportDialog.InitialDirectory = this.ReadLastDirectory();
            this.ExportDialog.Filter = filter;
            // The default name reuses the last loaded file's name without its extension.
            this.ExportDialog.FileName = Path.GetFileNameWithoutExtension(this.LastLoadedFile);
            if (this.ExportDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // Not reset here; ExportFileMenuClick restores the cursor in its finally block.
            this.Cursor = Cursors.WaitCursor;

            // FilterIndex counts from one, while the format list counts from zero, so picking the
            // second filter entry gives 2 and selects formats[1]. This relies on
            // GetFileExportFormats listing formats in the same order as GetSaveDialogFilter.
            var filterIndex = this.ExportDialog.FilterIndex - 1;
            var exportFileFormat = exportFile.GetFileExportFormats()[filterIndex];

            exportFile.Export(this.ExportDialog.FileName,
                  exportFileFormat, false);
        }

        private void LogErrorClick(object sender, EventArgs e)
        {
            // Only writes a fixed error entry to the tracer.
            Tracer.WriteError(StringResources.GetString(43532), string.Empty, true,
                nameof(LogErrorClick), StringResources.GetString(43728), 1100);
        }

        /// <summary>
        /// Passing false means the vehicle details form and the save dialog are both shown.
        /// </summary>
        private void SaveDataClick(object sender, EventArgs e) =>
            this.SaveDataFile(false);

        /// <summary>
        /// With forceSaveCurrent false, this opens the vehicle details, then the save dialog, and
        /// saves to the chosen path. With true, it skips both and writes the generated name into
        /// the last folder. Any exception is traced, reported and followed by cleanup. The finally
        /// block restores the cursor and notifies a vibration analyser plug-in in either case.
        /// </summary>
        private void SaveDataFile(bool forceSaveCurrent)
        {
            var cursor = this.Cursor;

            try
            {
                Application.DoEvents();

                if (!forceSaveCurrent) { this.OnVehicleDetailsClick(this, EventArgs.Empty); }

                var classification = string.Empty;

                // The classification prefix is used only when the project's classification feature
                // parses to the OemType value checked below; otherwise it stays empty.
                if (Enum.TryParse(FeaturesLookup.GetInstance().GetFeature(ProjectData.ProjectFeature_Classification),
                    out OemType oemType))
                {
                    if (oemType == OemType.Ford)
                    {
                        var commonOptions = SimpleIoC.Current.Resolve<ICommonOptions>();
                        classification = commonOptions?.Option(CommonOptions.Key_PlugIn_Classification).Value as string;
                        // The trailing backslash separates the classification from the timestamp
                        // by a path separator in the generated name.
                        if (!string.IsNullOrEmpty(classification)) { classification += @"\"; }
                    }
                }

                // Add these different items into one string for insertion into .NET; the line
                // becomes too complicated into the SaveFileDialog.
                var vehicleIdentifier = new DefaultInterpolatedStringHandler(0, 2);
                // The identifier is the classification, then the formatted current time, then the
                // plug-in's filename fragment. With no plug-in the fragment is null and adds
                // nothing.
                vehicleIdentifier.AppendFormatted(classification);

                vehicleIdentifier.AppendFormatted(DateTime.Now,
                    CommonOptions.VehicleIdentifierDateTimeFormat);

                vehicleIdentifier
                    .AppendFormatted(this.plugIn?.Descriptor.FilenameFragment);

                this.SaveDialog.Title = this.CopyrightText;
                this.SaveDialog.DefaultExt =
                    CommonOptions.ExportDefaultFileExtension;

                this.SaveDialog.Filter =
                    CommonOptions.ExportFileDialogFilter;

                // ToStringAndClear returns the text and releases the handler's buffer, so the
                // handler is not used after this.
                var identifier = vehicleIdentifier.ToStringAndClear();

                this.SaveDialog.InitialDirectory = this.ReadLastDirectory();

                var filename = this.GetUniqueFileName(this.SaveDialog.InitialDirectory, identifier,
                    this.SaveDialog.DefaultExt);

                this.SaveDialog.FileName = filename;

                // In normal mode, cancelling the dialog saves nothing, but the finally block still
                // runs.
                if (!forceSaveCurrent &&
                    this.SaveDialog.ShowDialog(this) == DialogResult.OK)
                {
                    // Save the last entry of the directory that the Save As dialog box
                    var directoryEntry = new FileInfo(this.SaveDialog.FileName).DirectoryName ?? string.Empty;

                    // Stored so that ReadLastDirectory offers this folder as the start of the next
                    // dialog.
                    this.WriteLastDirectory(directoryEntry);

                    this.Cursor = Cursors.WaitCursor;

                    Application.DoEvents();

                    this.SavePdDataFile(this.SaveDialog.FileName);
                }
                else if (forceSaveCurrent)
                {
                    // Write the files to the defined location
                    var subDir = this.ReadLastDirectory();

                    try
                    {
                        // CreateDirectory does nothing when the folder exists, so it fails only
                        // when the path cannot be created.
                        Directory.CreateDirectory(subDir);
                    }
                    catch (Exception exception)
                    {
                        // Output the path to the directory that doesn't exist, then throw an exception
                        Tracer.WriteError(Resources.MainForm_SavePdDataFile_Could_not_create_directory_ +
                            subDir, string.Empty, true,
                            nameof(SavePdDataFile), "AltaVan.cs", 1257);
                        Tracer.WriteException(exception, true);

                        // Rethrown so that the outer catch also reports the error and runs its
                        // cleanup.
                        throw;
                    }

                    // A forced save uses the generated unique name inside the last folder, without
                    // any dialog.
                    this.SavePdDataFile(Path.Combine(subDir, filename));
                }
            }
            catch (Exception exception)
            {
                // This catch covers dialog, folder and save errors alike. The message formats
                // ConversionFormat with the dialog's file name.
                Tracer.WriteException(exception, true);

                MessageBox.Show(
                    string.Format(CultureInfo.CurrentCulture,
                    ConversionFormat, this.SaveDialog.FileName),
                    Application.ProductName, MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                // Removes any partly written file at the dialog's path.
                DeleteFileQuietly(this.SaveDialog.FileName,
                    "Save Error - " + this.SaveDialog.FileName);

                this.OnMessageReceived(this,
                    new MessageEventArgs(string.Empty));
            }
            finally
            {
                this.Cursor = cursor;

                // Runs after success, cancel or failure alike; a forced save also restarts
                // capture.
                var ivapi = this.plugIn as IVibrationAnalyserPlugin;
                if (ivapi != null)
                {
                    ivapi.SaveCompleted();
                    if (forceSaveCurrent)
                    {
                        ivapi.StartCapture();
                    }
                }
            }
        }

        private void OnPrintPreviewClick(object sender, EventArgs e)
        {
            this.ShowPrintPreview();
        }

        private void OnPrintClick(object sender, EventArgs e)
        {
            this.PrintData();
        }

        /// <summary>
        /// Ticks the device settings item whose text equals the current plug-in title and clears
        /// the rest. With no plug-in the title is null, so every item with text is unchecked.
        /// </summary>
        private void UpdatePluginMenuChecks(object sender, EventArgs e)
        {
            int i;


            for (i = 0; i < this.DeviceSettingsMenu.DropDownItems.Count; i++)
            {
                ToolStripMenuItem dropDownItemLoop = (ToolStripMenuItem)this.DeviceSettingsMenu.DropDownItems[i];
                string t = this.DeviceSettingsMenu.DropDownItems[i].Text;

                dropDownItemLoop.Checked = t == this.plugIn?.Descriptor.Title;
            }
        }

        private void ProcessPendingEvents(object sender, EventArgs e)
        {
            // Pumps the message queue so pending UI events are handled.
            Application.DoEvents();
        }

        /// <summary>
        /// Fills a DetailsForm from the shared options, shows it, and writes the details back only
        /// when the user confirms.
        /// </summary>
        private void EditVehicleDetails()
        {
            var options = SimpleIoC.Current.Resolve<ICommonOptions>();
            var detailsForm = new DetailsForm();
            try
            {
                // ApplyVehicleIdOptions reports through vehicleIdFound whether it filled the form.
                // When it did not, make, model, year and notes are read from their own option keys
                // where present.
                this.ApplyVehicleIdOptions(options, out bool vehicleIdFound, detailsForm);

                if (!vehicleIdFound)
                {
                    var makeKey = StringResources.GetString(43990);
                    if (options.Contains(makeKey))
                    {
                        // The as cast leaves the field null, without throwing, when the stored
                        // value is of another type.
                        detailsForm.VehicleMake = options.Option(makeKey).Value as Velbebex.Common.VehicleLibrary.Make;
                    }

                    var modelKey = StringResources.GetString(44005);
                    if (options.Contains(modelKey))
                    {
                        detailsForm.VehicleModel = options.Option(modelKey).Value as Velbebex.Common.VehicleLibrary.Model;
                    }

                    var yearKey = StringResources.GetString(44019);
                    if (options.Contains(yearKey))
                    {
                        detailsForm.VehicleYear = options.Option(yearKey).Value as string;
                    }

                    var notesKey = StringResources.GetString(44030);
                    if (options.Contains(notesKey))
                    {
                        detailsForm.Notes = options.Option(notesKey).Value as string;
                    }
                }

                // Cancelling returns without touching the options; the finally block still
                // disposes the form.
                if (detailsForm.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }

                // Only OK reaches this point: the details are written back and the options are
                // then marked valid, so cancelling leaves Valid as it was.
                SaveDetailsToOptions(options, detailsForm);

                //Marking that the details are valid because they have been updated via the Details Form
                options.Valid = true;
            }
            finally
            {
                // Dispose runs on every exit path, including early return and exceptions.
                detailsForm?.Dispose();
            }
        }
    }
}
