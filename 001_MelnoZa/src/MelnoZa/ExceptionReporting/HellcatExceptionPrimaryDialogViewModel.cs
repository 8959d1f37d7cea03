/*
 * Backs the crash dialog's three actions: emailing the report, uploading it over HTTP, and saving
 * it to disk. Each action first writes the user's email address and notes into the reporter's
 * readme through BuildReport. It then calls the reporter's base Run, so OutputFile holds the
 * report before it is read. Upload and save raise Close when they succeed, and email never does.
 * GetFileName picks an unused date-stamped zip name, which serves as the email attachment path and
 * as the save dialog's suggested name.
 */
using Velbebex.WebServices;
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Velbebex.Common;

namespace MelnoZa.ExceptionReporting
{
	/// <summary>
	/// ViewModel for HellcatExceptionPrimaryDialog
	/// </summary>
	public class HellcatExceptionPrimaryDialogViewModel
	{
		private HellcatExceptionReporter exceptionReporter;
		private string _appName;
		private string UserAgent;
		private const string API_ROOT_URL = "https://crashreport.example";
		private const string API_UPLOAD_RELATIVE_URL = "/api/upload";
        /// <summary>
        /// Set by BuildReport so the user's text is written to the readme only once, even if the
        /// user clicks several buttons, such as save and then send.
        /// </summary>
        private bool Reported = false;
        /// <summary>
        /// Backing delegate for the Close event. It is invoked with a null check, so having no
        /// subscriber is allowed.
        /// </summary>
        private Action OnCloseRequested;

		public event Action Close
		{
			add { OnCloseRequested += value; }
			remove { OnCloseRequested -= value; }
		}

        public string EmailAddressText { get; set; }
        public string AdditionalInfoText { get; set; }

        public HellcatExceptionPrimaryDialogViewModel(HellcatExceptionReporter reporter, string appName, string userAgent)
        {
            exceptionReporter = reporter;
            _appName = appName;
            UserAgent = userAgent;
        }

        public void SupportLinkLabelClicked(object sender, EventArgs e)
		{
			try
			{
                BuildReport();
                exceptionReporter.RunBase();

                // Write the attachment to a file
                string attachment = GetFileName(Path.Combine(Velbebex.Common.Preferences.ApplicationPaths.GetTempPath(), _appName), "CrashReport", ".zip");

                // Let the support engineer know the email is from a GarraRio exception
                MAPI mapi = new MAPI();
				// The attachment is null when GetFileName failed. The mail is then still offered,
				// only without the zip.
				if(attachment != null)
				{
                    File.WriteAllBytes(attachment, exceptionReporter.OutputFile.ToArray());
					mapi.AddAttachment(attachment);
				}

                mapi.AddRecipientTo(Velbebex.Common.Properties.Resources.Support_Email_Address);
                mapi.SendMailPopup(_appName + ": Crash Report", "Attached to this email is a zip file containing the crash report, plus three GarraRio sessions of captured data preceding the crash (if available and the disk is not full).");
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex);
				// Any failure in building or mailing falls back to a mailto link opened through
				// the shell. That message carries no attachment.
				Process.Start(new ProcessStartInfo($"mailto:{Velbebex.Common.Properties.Resources.Support_Email_Address}?subject={_appName}: Crash Report&body={"Please give a detailed explanation of what you were doing before the application failed."}") { UseShellExecute = true });
			}
		}

        /// <summary>
        /// Send report button click event handler
        /// </summary>
        public void SendReportButtonClick(object sender, EventArgs e)
        {
            // Update the content of the report based on the users entry on the dailog
            BuildReport();
            // BuildReport must come before RunBase so that the readme text is part of the produced
            // output.
            exceptionReporter.RunBase();

            // Send the email automatically
            try
            {
                using(BinaryReader bin = new BinaryReader(exceptionReporter.OutputFile))
                using (WebClient client = new WebClient())
                {
                    client.Headers.Add("user-agent", UserAgent);

                    // Uses the CrashReportUrl setting when present and the built-in root
                    // otherwise. An unparsable setting throws here and ends up in the catch below.
                    var uriString = new Uri(System.Configuration.ConfigurationManager.AppSettings["CrashReportUrl"] ?? API_ROOT_URL);
                    // Because the relative part starts with a slash, it replaces any path on the
                    // base URI and keeps only its scheme, host and port.
                    Uri serverUri = new Uri(uriString, API_UPLOAD_RELATIVE_URL);
                    byte[] responseBytes = client.UploadData(serverUri, bin.ReadBytes((int)exceptionReporter.OutputFile.Length));

                    // Did it work?. Should result in an HTTP 200 if sucessful (not just a bool parse)
                    if (bool.TryParse(client.Encoding.GetString(responseBytes), out bool accepted) && !accepted)
                        throw new WebException("Crash report upload was not accepted by the server");

					// Go back to start of stream in case user saves the report later
					exceptionReporter.OutputFile.Seek(0, SeekOrigin.Begin);
				}
                // Close is raised only after a successful upload. On any exception the error is
                // traced and the dialog stays open, so the user can still save or email the
                // report.
                OnCloseRequested?.Invoke();
            }
            catch (Exception ex)
            {
                Tracer.WriteError("HellcatExceptionPrimaryDialog", $"Failed to send crash report: {ex.Message}", file: false);
            }
        }

        /// <summary>
        /// Save to file
        /// </summary>
        public void SaveToFileButtonClick(object sender, EventArgs e)
        {
            // Update the content of the report based on the users entry on the dailog
            BuildReport();
            exceptionReporter.RunBase();

            // Open a file dialog to allow the user to select a file location
            var desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            // GetFileName returns null if any step of building or probing the path throws, for
            // example on an invalid desktop path.
            var filename = GetFileName(desktopPath, "CrashReport", ".zip");
            if(filename is null)
			{
                Tracer.WriteError("HellcatExceptionPrimaryDialog", $"Failed to determine filename", file: false);
                return;
            }

            // Prompt the user to save the file
            using(var ofd = Velbebex.SimpleIoC.Current.Resolve<Velbebex.Interfaces.UI.IViewLocator>().GetSaveFileDialog())
            {
                ofd.Filter = $"{Velbebex.Common.Properties.Resources.FileFilter_Zip}|*.zip";

                // Directory is null for a root path, in which case the dialog keeps its own
                // default folder.
                var dir = new FileInfo(filename).Directory;
                if(dir != null)
                    ofd.InitialDirectory = dir.FullName;

                ofd.FileName = Path.GetFileName(filename);

                // Cancelling leaves the dialog open and writes nothing.
                if(ofd.ShowDialog(sender) == Velbebex.Interfaces.UI.DialogResult.Ok)
                {
                    File.WriteAllBytes(ofd.FileName, exceptionReporter.OutputFile.ToArray());
                    OnCloseRequested?.Invoke();
                }
            }
        }

        #region "Private Methods"

        /// <summary>
        /// First tries basename-YYYY-MM-DD.zip. While that file exists, the counter rises from 2,
        /// so the next tries are basename-YYYY-MM-DD-002.zip, then -003, and so on. The first free
        /// name is returned.
        /// </summary>
        private static string? GetFileName(string basePath, string basename, string ext)
        {
            try
            {
                var filename = GetFileNameWithMiddleNo(basePath, basename, 0, ext);
                int middleNo = 1;
                while (File.Exists(filename))
                {
                    middleNo++;
                    filename = GetFileNameWithMiddleNo(basePath, basename, middleNo, ext);
                }
                return filename;
            }
            catch
            {
                return null;
            }
        }

        // e.g. GarraRio6CrashReport-2016-01-15-101.zip/tmp
        private static readonly System.Text.CompositeFormat FormatWithMiddleNo = System.Text.CompositeFormat.Parse("{0}-{1:0000}-{2:00}-{3:00}-{4:000}");
        private static readonly System.Text.CompositeFormat FormatWithoutMiddleNo = System.Text.CompositeFormat.Parse("{0}-{1:0000}-{2:00}-{3:00}");
        private static string GetFileNameWithMiddleNo(string basePath, string basename, int middleNo, string ext)
        {
            var now = DateTime.Now; // using local time
            // A counter of 0 uses the short format, so the first candidate has no -000 suffix.
            // Path.ChangeExtension then appends ext, because the formatted name contains no dot.
            var format = middleNo > 0 ? FormatWithMiddleNo : FormatWithoutMiddleNo; // don't show 000
            return Path.Combine(basePath, Path.ChangeExtension(string.Format(
                System.Globalization.CultureInfo.InvariantCulture,
                format,
                basename,
                now.Year,
                now.Month,
                now.Day,
                middleNo),
            ext));
        }

        /// <summary>
        /// Appends the email address and notes to the reporter's readme, substituting fixed
        /// placeholder text when a field is null or empty.
        /// </summary>
        private void BuildReport()
        {
            if(Reported)
                return;

            var email = string.IsNullOrEmpty(EmailAddressText) ? "No email supplied" : EmailAddressText;

            // Build a crash report file
            exceptionReporter.ReadmeFile.WriteLine("Email address:");
            exceptionReporter.ReadmeFile.WriteLine(email);
            exceptionReporter.ReadmeFile.WriteLine();
            var additionalInfo = string.IsNullOrEmpty(AdditionalInfoText) ? "No additional information given." : AdditionalInfoText;
            exceptionReporter.ReadmeFile.WriteLine("Possible cause or additional information:");
            exceptionReporter.ReadmeFile.WriteLine(additionalInfo);
            // The flag is set before the trailing lines are written. A later call still returns
            // early, so those lines are never repeated.
            Reported = true;
            exceptionReporter.ReadmeFile.WriteLine("Crash report details follow.");
            exceptionReporter.ReadmeFile.WriteLine();
        }

        #endregion
    }
}
