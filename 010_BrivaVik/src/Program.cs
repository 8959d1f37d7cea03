/*
 * Shows an exception to the user in a message box; a missing native library instead shows only its
 * type name and exits the application.
 */
using System;
using System.Windows.Forms;
using System.Security;
using BrivaVik;

internal static class ErrorReporter
{
	public static void ShowException(Exception ex)
	{
		if (ex is System.DllNotFoundException)
		{
			MessageBox.Show("Ein erforderliches Laufzeitmodul konnte nicht gefunden werden:\n"
				+ ex.GetType().Name, "Laufzeitfehler");
			Application.Exit();
		}
		else
		{
			MessageBox.Show(ex.ToString(), "Fehler");
		}
	}
}
