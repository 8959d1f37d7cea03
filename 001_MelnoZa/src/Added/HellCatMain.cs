using System;
using System.Threading;
using System.Windows.Forms;
using MelnoZa.Common;
using Velbebex.Common;

namespace MelnoZa
{
    /// <summary>
    /// The host program's start: registers the shared types, parses the command line, hooks the crash
    /// reporter and runs the main window.
    /// </summary>
    public static class HellCatMain
    {
        private static int reporting;

        /// <summary>Gets the main window while the program runs.</summary>
        public static MainForm MainForm { get; private set; }

        [STAThread]
        public static void Main(string[] args)
        {
            Bootstrap.RegisterTypes();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += OnThreadException;
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

            var parser = new CommandLineParser(args);
            using (var mainForm = new MainForm(parser))
            {
                MainForm = mainForm;
                HellCatHelp.MainForm = mainForm;
                Application.Run(mainForm);
            }

            MainForm = null;
            HellCatHelp.MainForm = null;
            Application.ThreadException -= OnThreadException;
            AppDomain.CurrentDomain.UnhandledException -= OnUnhandledException;
        }

        private static void OnThreadException(object sender, ThreadExceptionEventArgs e) => ReportException(e.Exception);

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e) => ReportException(e.ExceptionObject as Exception);

        /// <summary>Traces the exception and hands it to the crash reporter (one report at a time).</summary>
        private static void ReportException(Exception exception)
        {
            Tracer.WriteException(exception, true);
            if (Interlocked.Exchange(ref reporting, 1) == 1)
            {
                return;
            }

            try
            {
                var reporter = ExceptionReporterFactory.CreateReporter();
                reporter.Exception = exception;
                reporter.Run();
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex, true);
            }
            finally
            {
                Interlocked.Exchange(ref reporting, 0);
            }
        }
    }
}
