using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Velbebex.ErrorReporting
{
    /// <summary>
    /// Hands the report to a separate crash-reporter program, started as
    /// <c>reporter "report.zip" "program to restart" culture</c>.
    /// </summary>
    public class DefaultExceptionReporter : BaseExceptionReporter
    {
        private readonly string reporterApplication;
        private readonly bool waitForExit;
        private readonly CultureInfo culture;

        /// <param name="reporterApplication">The crash-reporter program.</param>
        /// <param name="waitForExit">Wait until the crash reporter has closed.</param>
        /// <param name="culture">The language of the crash reporter (null: the current UI language).</param>
        public DefaultExceptionReporter(string reporterApplication, bool waitForExit, CultureInfo culture)
        {
            this.reporterApplication = reporterApplication;
            this.waitForExit = waitForExit;
            this.culture = culture;
        }

        /// <summary>The report file handed to the crash reporter by the last <see cref="Run"/>.</summary>
        public string ReportFile { get; private set; }

        public override void Run()
        {
            base.Run();
            ReportFile = Path.Combine(Path.GetTempPath(), "CrashReport-" + DateTime.Now.ToString("yyyyMMdd-HHmmss", CultureInfo.InvariantCulture) + ".zip");
            File.WriteAllBytes(ReportFile, OutputFile.ToArray());

            var program = (Assembly.GetEntryAssembly() ?? typeof(DefaultExceptionReporter).Assembly).Location;
            var arguments = string.Format(CultureInfo.InvariantCulture, "\"{0}\" \"{1}\" {2}", ReportFile, program, (culture ?? CultureInfo.CurrentUICulture).Name is { Length: > 0 } name ? name : "en");
            using (var process = Process.Start(new ProcessStartInfo(reporterApplication, arguments) { UseShellExecute = false }))
            {
                if (waitForExit)
                {
                    process?.WaitForExit();
                }
            }
        }
    }
}
