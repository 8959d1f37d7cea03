/*
 * Chooses the exception reporter from configuration. A non-empty ExceptionReporter app setting
 * yields a DefaultExceptionReporter built from that value; otherwise a HellcatExceptionReporter is
 * made with the user agent helper's app name and user agent. Either way, the local data path is
 * added to the reporter's Files before it is returned.
 */
using System.Configuration;
using MelnoZa.ExceptionReporting;
using Velbebex.ErrorReporting;
using Velbebex.WebServices;

static class ExceptionReporterFactory
{
	public static IExceptionReporter CreateReporter()
	{
		string reporterName = ConfigurationManager.AppSettings["ExceptionReporter"];

		IExceptionReporter f;
		IExceptionReporter exceptionReporter;

	    if (!string.IsNullOrEmpty(reporterName))
	    {
	        f = new DefaultExceptionReporter(reporterName, false, null);
	        exceptionReporter = f;
	    }
	    else
	    {
	        f = CreateHellcatExceptionReporter();
	        exceptionReporter = f;
	    }

        exceptionReporter.Files.Add(UserAgentHelper<HellCatUserAgent>.Instance.GetLocalDataPath(), null);

		return exceptionReporter;
    }

    private static HellcatExceptionReporter CreateHellcatExceptionReporter()
    {
        return new HellcatExceptionReporter(UserAgentHelper<HellCatUserAgent>.Instance.AppName(), UserAgentHelper<HellCatUserAgent>.Instance.UserAgent);
    }
}
