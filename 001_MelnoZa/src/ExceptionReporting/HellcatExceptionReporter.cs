/*
 * Replaces the base reporter's flow with a modal dialog: Run makes sure the trace file is listed
 * among the attached Files, shows the dialog, and restarts the application if the dialog reports
 * that a restart is required.
 */
using System.Windows.Forms;
using Velbebex.ErrorReporting;
using Velbebex.Common;

namespace MelnoZa.ExceptionReporting
{
    public class HellcatExceptionReporter : BaseExceptionReporter
    {
        private string _appName;
        private string _userAgent;

        public HellcatExceptionReporter(string appName, string userAgent)
        {
            _appName = appName;
            _userAgent = userAgent;
        }

        public override void Run()
		{
            // The key is added only when it is missing, because adding an existing key would throw
            // on a second Run.
            if(!Files.ContainsKey(Tracer.TraceFileName))
            {
                Files.Add(Tracer.TraceFileName, null);
            }

            using (HellcatExceptionPrimaryDialog frm = new HellcatExceptionPrimaryDialog(this, _appName, _userAgent))
            {
                frm.ShowDialog();
                if (frm.RestartRequired)
                    Application.Restart();
            }
        }

        /// <summary>
        /// Gives the dialog access to the base Run, which the dialog calls before it reads
        /// OutputFile.
        /// </summary>
        public void RunBase()
        {
            base.Run();
        }
    }
}
