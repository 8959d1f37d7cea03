// Stand-in for the shared resources of 004 (Velbebex.Common.Properties.Resources), which no part holds:
// only the term 005's OEM menu shows as the caption of a wrong password.
namespace Velbebex.Common.Properties
{
    internal static class Resources
    {
        internal static string CommonTerms_Error => "Error";
    }
}
