/*
 * Opens a saved file, either picked in a dialog or given on the command line, and hands its
 * contents to the matching plug-in. The dialog wraps the chosen path in a one-argument
 * CommandLineParser, so both routes pass through LoadFileFromCommandLine, which accepts a single
 * extension and calls LoadAppendedFile. That method reads a length-prefixed header string. A
 * header with a known prefix may be followed by a version and options block and then the plug-in
 * data; any other header is taken as a plug-in name. The named plug-in is activated if it is not
 * already active, reads the rest of the stream, and after the file is closed gets LoadingComplete
 * with the shared AppendedFileDataReader.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.ErrorMessageHandling;
using MelnoZa.Common.Interfaces;
using MelnoZa.Common.Saving;
using Velbebex;
using Velbebex.Common;

namespace MelnoZa
{
    public partial class MainForm : Form, IFileSavable
    {
        /// <summary>
        /// Only offers the dialog while a plug-in is active; otherwise it logs and shows an error
        /// box. The finally block puts the previous cursor back on every exit, including when
        /// loading throws.
        /// </summary>
        private void ShowOpenFileDialog()
        {
            Tracer.WriteInfo(StringResources.GetString(44903));
            Cursor previousCursor = Cursor;
            try
            {
                // Lets pending window messages run before the modal dialog opens.
                Application.DoEvents();
                if (plugIn != null)
                {
                    OpenDialog.Title = DialogTitle;
                    OpenDialog.InitialDirectory = ReadLastDirectory();
                    OpenDialog.Filter = StringResources.GetString(44832);
                    OpenDialog.FileName = string.Empty;
                    if (OpenDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        // DirectoryName is null for a root path, so an empty string is stored in
                        // that case.
                        string directory = new FileInfo(OpenDialog.FileName).DirectoryName ?? string.Empty;
                        WriteLastDirectory(directory);
                        statusLabel.Text = Properties.Resources.LocalizedString045();
                        Application.DoEvents();
                        // Cleared before the load, so the check at the end only sees a cancel
                        // raised during this load.
                        LoadCancelled = false;
                        CommandLineParser parser = new CommandLineParser(new[] { OpenDialog.FileName });
                        Cursor = Cursors.WaitCursor;
                        LoadFileFromCommandLine(parser);
                    }
                }
                else
                {
                    Tracer.WriteError(StringResources.GetString(44862));
                    MessageBox.Show(Properties.Resources.LocalizedString120(), Application.ProductName + StringResources.GetString(45012) + ApplicationTitleSuffix, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // Also reached when no plug-in is active or the dialog was dismissed, so the ready
                // status is shown then too.
                if (!LoadCancelled)
                {
                    statusLabel.Text = Properties.Resources.LocalizedString025();
                    Application.DoEvents();
                }
            }
            finally
            {
                Cursor = previousCursor;
            }
        }

        private void OnOpenMenuItemClick(object sender, EventArgs e)
        {
            ShowOpenFileDialog();
        }

        /// <summary>
        /// Requires an active plug-in and throws InvalidOperationException when there is none.
        /// </summary>
        private void ImportRawFile(string fileName)
        {
            if (plugIn == null)
            {
                throw new InvalidOperationException(StringResources.GetString(45014));
            }

            Tracer.WriteInfo(StringResources.GetString(45033) + fileName + StringResources.GetString(45046));
            plugIn.ImportRawFileData(fileName);
        }

        private void LoadFileFromCommandLine(CommandLineParser parser)
        {
            Tracer.WriteInfo(StringResources.GetString(44968) + parser.FilenameForLoading);
            FileInfo fileInfo = new FileInfo(parser.FilenameForLoading);
            string caption = Application.ProductName + Common.Properties.Resources.MainForm_LoadFile__File_Load_Error;

            // The extension comparison ignores case, so upper and lower case forms both pass; any
            // other extension falls through to the invalid-file report below.
            if (fileInfo.Extension.Equals(StringResources.GetString(43106), StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    LoadAppendedFile(parser);
                    // LastLoadedFile and the title change only when LoadAppendedFile returns
                    // without throwing, because a failure jumps to the catch.
                    LastLoadedFile = parser.FilenameForLoading;
                    UpdateWindowTitle(LastLoadedFile);
                    return;
                }
                catch (Exception ex)
                {
                    // The message combines the file path with the exception text, and the load
                    // stops without rethrowing.
                    ErrorMessageDetails loadErrorDetails = new ErrorMessageDetails(
                        string.Format(CultureInfo.CurrentCulture, ErrorMessageFormat, parser.FilenameForLoading, ex.Message),
                        caption,
                        MessageBoxIcon.Error);
                    ErrorMessageHandler.ReportError(ex, ReportActions.ShowMessage, loadErrorDetails, null);
                    return;
                }
            }

            ErrorMessageDetails typeErrorDetails = new ErrorMessageDetails(Properties.Resources.LocalizedString135(), caption, MessageBoxIcon.Error);
            // This report carries CommandLineExitCode.InvalidFile, while the load-failure report
            // above passes null.
            ErrorMessageHandler.ReportError(ReportActions.ShowMessage, typeErrorDetails, CommandLineExitCode.InvalidFile);
        }

        private void UpdateWindowTitle(string filePath)
        {
            // Only the file name, not its folder, goes into the title.
            string fileName = Path.GetFileName(filePath);
            Text = TitlePrefix + StringResources.GetString(43114) + fileName + StringResources.GetString(43119);
        }

        /// <summary>
        /// Builds the XML in memory, then writes it as one BinaryWriter string, which is
        /// length-prefixed. The buffer is copied after Flush, so it holds all the XML written.
        /// UTF8Encoding() without arguments emits no byte order mark, so the decoded text starts
        /// directly with the element.
        /// </summary>
        private void WriteXmlPayload(BinaryWriter writer)
        {
            byte[] buffer;
            using (MemoryStream stream = new MemoryStream())
            {
                using (XmlWriter xmlWriter = new XmlTextWriter(stream, new UTF8Encoding()))
                {
                    xmlWriter.WriteStartElement(StringResources.GetString(43121));
                    XmlDocumentTools.WriteElement<string>(xmlWriter, StringResources.GetString(43132), SavedValue);
                    xmlWriter.WriteEndElement();
                    xmlWriter.Flush();
                    buffer = stream.ToArray();
                }

                string xml = Encoding.UTF8.GetString(buffer);
                writer.Write(xml);
            }
        }

        private void LoadAppendedFile(CommandLineParser parser)
        {
            ArgumentNullException.ThrowIfNull(parser);
            Tracer.WriteInfo(StringResources.GetString(43034) + parser.FilenameForLoading);
            // Progress windows are suppressed when a conversion is requested and required
            // otherwise.
            LoadingProgressWindowsRequirements requirements = parser.AtfxConversionRequested
                ? LoadingProgressWindowsRequirements.None
                : LoadingProgressWindowsRequirements.Required;

            ICommonOptions options = SimpleIoC.Current.Resolve<ICommonOptions>();
            // Options go back to defaults first, so a file with no options block leaves every
            // option at its default.
            options.ResetAllOptionsToDefaultValues();
            bool loadSucceeded = true;

            AppendedFileDataReader appendedReader;
            using (FileStream stream = new FileStream(parser.FilenameForLoading, FileMode.Open, FileAccess.Read))
            {
                // The reader shares this stream and is detached from it before the using block
                // disposes the stream. LoadingComplete receives the reader only after the file is
                // closed.
                appendedReader = new AppendedFileDataReader(stream);
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    // The start of the header is remembered so an unprefixed header can be rewound
                    // and read again by the plug-in as its own name.
                    long position = reader.BaseStream.Position;
                    string header = reader.ReadString();
                    if (header.StartsWith(StringResources.GetString(43234), StringComparison.Ordinal))
                    {
                        // Only an exact header match carries the version and options block; other
                        // prefixed headers go straight to the plug-in data.
                        if (header == StringResources.GetString(43242))
                        {
                            ReadFileVersion(reader);
                            ReadOptions(reader, options);
                            options.Valid = true;
                        }

                        loadSucceeded = LoadPluginData(parser, reader, appendedReader, parser.FilenameForLoading, requirements);
                        // The label stays empty when the loaded version equals DefaultVersion.
                        TimeLabel.Text = LoadedVersion == DefaultVersion
                            ? string.Empty
                            : string.Format(CultureInfo.CurrentCulture, DeviceFormat, LoadedVersion);
                    }
                    else
                    {
                        reader.BaseStream.Position = position;
                        if (PlugInLoader.FindByName(header))
                        {
                            // The plug-in is recreated only when the name differs from the active
                            // one, or when none is active. A copy of the descriptor is given the
                            // parser as its startup parameters.
                            if (header != plugIn?.Descriptor.Name)
                            {
                                IHellCatPlugInDescriptor descriptor = PlugInLoader.GetDescriptor(header).Copy();
                                descriptor.StartupParameters = parser;
                                ActivatePlugIn(PlugInLoader.CreatePlugIn(descriptor, GetActiveScopeProperty()));
                                Application.DoEvents();
                            }

                            plugIn?.LoadFromBinaryReader(reader, LoadedVersion, appendedReader, parser.FilenameForLoading, requirements);
                        }
                        else
                        {
                            // An unknown name aborts the load; LoadFileFromCommandLine catches
                            // this and reports it.
                            throw new Exception(string.Format(CultureInfo.CurrentCulture, DisconnectFormat, header));
                        }
                    }
                }

                appendedReader.SetStreamToNull();
            }

            // loadSucceeded is false only when LoadPluginData did not find the plug-in. In the
            // unprefixed branch it stays true.
            if (loadSucceeded && plugIn != null)
            {
                plugIn.LoadingComplete(parser, appendedReader);
            }
        }

        /// <summary>
        /// Reads an Int32 marker first. If it matches the special value, the version comes from an
        /// XML string instead. Otherwise a second Int32 follows, and only 1 then 0 is accepted; for
        /// example, 1 then 1 throws with a message built from 1, a separator and 1.
        /// </summary>
        private void ReadFileVersion(BinaryReader reader)
        {
            int majorVersion = reader.ReadInt32();
            if (majorVersion == IntConstants.aif(51))
            {
                ReadVersionFromXml(reader);
                return;
            }

            // Set before the check, so even a rejected file leaves LoadedVersion at
            // DefaultVersion.
            LoadedVersion = DefaultVersion;
            int minorVersion = reader.ReadInt32();
            if (majorVersion != 1 || minorVersion != 0)
            {
                throw new Exception(string.Format(
                    CultureInfo.CurrentCulture,
                    ConnectFormat,
                    StringResources.GetString(43254),
                    $"{majorVersion}{StringResources.GetString(43258)}{minorVersion}"));
            }
        }

        private bool LoadPluginData(CommandLineParser parser, BinaryReader reader, AppendedFileDataReader appendedReader, string fileName, LoadingProgressWindowsRequirements requirements)
        {
            bool result = true;
            // Peeks at the plug-in name and rewinds, so the plug-in reads its own name from the
            // stream.
            long position = reader.BaseStream.Position;
            string plugInName = reader.ReadString();
            reader.BaseStream.Position = position;

            // If the active plug-in already matches, it is reused rather than recreated.
            if (plugInName == plugIn?.Descriptor.Name)
            {
                statusLabel.Text = Properties.Resources.LocalizedString045();
                Application.DoEvents();
                plugIn?.LoadFromBinaryReader(reader, LoadedVersion, appendedReader, fileName, requirements);
                return result;
            }

            if (PlugInLoader.FindByName(plugInName))
            {
                IHellCatPlugInDescriptor descriptor = PlugInLoader.GetDescriptor(plugInName).Copy();
                descriptor.StartupParameters = parser;
                ActivatePlugIn(PlugInLoader.CreatePlugIn(descriptor, GetActiveScopeProperty()));
                plugIn?.LoadFromBinaryReader(reader, LoadedVersion, appendedReader, fileName, requirements);
                return result;
            }

            // Unlike the unprefixed branch in LoadAppendedFile, an unknown name here shows a
            // message and returns false instead of throwing.
            MessageBox.Show(
                string.Format(CultureInfo.CurrentCulture, DisconnectFormat, plugInName),
                Application.ProductName + StringResources.GetString(43260) + ApplicationTitleSuffix,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
            result = false;
            return result;
        }

        /// <summary>
        /// Parse or format errors are logged and swallowed, so LoadedVersion keeps whatever value
        /// it had before this call.
        /// </summary>
        private void ReadVersionFromXml(BinaryReader reader)
        {
            try
            {
                string xml = reader.ReadString();
                XmlDocument document = new XmlDocument();
                document.LoadXml(xml);
                // A missing version element falls back to the text of DefaultVersion.
                string version = XmlDocumentTools.ReadElement<string>(document.SelectSingleNode(StringResources.GetString(43262)), StringResources.GetString(43149))
                    ?? DefaultVersion.ToString();
                LoadedVersion = new Version(version);
            }
            catch (Exception ex)
            {
                Tracer.WriteError(StringResources.GetString(43161));
                Tracer.WriteException(ex, true);
            }
        }
    }
}
