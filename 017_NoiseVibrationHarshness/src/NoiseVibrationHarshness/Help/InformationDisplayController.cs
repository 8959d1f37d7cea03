/*
 * Shows a help file through the Windows Forms help system, at its default page or at a topic link,
 * which may come from a vibration. The file is located once in the static constructor; if it is
 * absent, the field stays null and every show call does nothing.
 */
using System.IO;
using System.Windows.Forms;
using MelnoZa.Common;
using NoiseVibrationHarshness.Vibrations;

namespace NoiseVibrationHarshness.Help;

public static class InformationDisplayController
{
    /// <summary>
    /// Null when the help file did not exist at type initialization.
    /// </summary>
    private static readonly FileInfo? dlc;

    static InformationDisplayController()
    {
        var helpFilePath = HelpFiles.GetHelpFilePath(StringLookup.itb(58494), StringLookup.itb(58478));

        if (!File.Exists(helpFilePath))
        {
            return;
        }

        dlc = new FileInfo(helpFilePath);
    }

    public static void ShowGenericPulleyHelp(Control control)
    {
        LoadHelpFile(control, PulleyVibration.GetGeneralBeltDrivenHelp());
    }

    public static void LoadHelpFileForGivenVibration(Control parent, Vibration vibration)
    {
        var helpLink = vibration?.GetHelpLink();

        // A null vibration or an empty link falls back to a fixed lookup topic.
        var link = !string.IsNullOrEmpty(helpLink) ? helpLink : StringLookup.itb(58457);

        LoadHelpFile(parent, link);
    }

    public static void LoadHelpFile(Control control)
    {
        if (dlc != null)
        {
            System.Windows.Forms.Help.ShowHelp(control, dlc.FullName);
        }
    }

    public static void LoadHelpFile(Control parent, string helpLink)
    {
        if (dlc != null)
        {
            System.Windows.Forms.Help.ShowHelp(parent, dlc.FullName, helpLink);
        }
    }
}
