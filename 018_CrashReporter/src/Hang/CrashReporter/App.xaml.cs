using CrashReporter.Common;
using System;
using System.Windows;

namespace CrashReporter.WPF
{
	public partial class App : Application
	{
		/// <summary>
		/// e.Args omits the executable, unlike Environment.GetCommandLineArgs used by the windows.
		/// </summary>
		void Application_Startup(object sender, StartupEventArgs e)
		{
			// This is required in order for the default preferences to be recognised
			// when running on their own (for example, by unit or integration tests).
			// We've checked this is okay to call after the Application object has
			// been initialised, so shouldn't affect any UI.
			Bootstrap.InitialiseResources();

			// At least the folder containing the logs, a second value and the culture
			// must be given.
			if (e.Args.Length < 3)
			{
				// Too few arguments exits with code 0 without showing a window.
				Shutdown(0);
				return;
			}

			// The hang reporter is used when the marker follows the culture and the
			// process id is given last.
			if (e.Args != null && e.Args.Length == 5 && e.Args[3] == "SEND_FILE_ONLY")
			{
				try
				{
					(new HangReporterMainWindow()).ShowDialog();
				}
				// Don't propagate errors to the user for the hang reporter parent process could still be running and may
				// finish the report sending when we ignore that the child process was unable to finish its own job.
				catch (Exception) { }
			}
			else
			{
				try
				{
					(new MainWindow()).ShowDialog();
				}
				catch (Exception ex)
				{
					// Only the message is shown; the stack trace is not.
					MessageBox.Show(ex.Message);
				}
			}
		}
	}
}
