namespace Velbebex.Common.Properties;

/// <summary>
/// The terms the host family shares (005's OEM menu, 001's crash dialog), in plain English.
/// </summary>
public static class Resources
{
    /// <summary>Caption of an error message.</summary>
    public static string CommonTerms_Error => "Error";

    /// <summary>File-dialog filter name of zip files.</summary>
    public static string FileFilter_Zip => "Zip files (*.zip)";

    /// <summary>Where the crash dialog sends its reports by e-mail.</summary>
    public static string Support_Email_Address => "support@velbebex.example";
}
