// The texts of the dialogs of this assembly (the designer class of its Resources table): each is the
// key the localizer looks up, which is also its English text.
namespace Converters.Properties
{
    internal static class Resources
    {
        internal static string MessageDialogService_OpenOrSaveFile_AllSupportedPSFiles => "All supported GarraRio files";

        internal static string Strings_SelectFolder => "Select folder";

        internal static string Strings_PleaseWait => "Please wait...";
    }
}

namespace Config
{
    /// <summary>Fixed strings of the file dialogs.</summary>
    internal static class Strings
    {
        /// <summary>Joins the entries of a dialog's filter.</summary>
        internal const string PSDialogFilterSeparator = "|";
    }
}
