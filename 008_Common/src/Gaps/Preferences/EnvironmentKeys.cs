namespace MelnoZa.Common
{
    /// <summary>The application settings (App.config) that choose the program's culture.</summary>
    internal static class EnvironmentKeys
    {
        /// <summary>The culture setting.</summary>
        internal const string KeyNameCulture = "Culture";

        /// <summary>The culture used when <see cref="KeyNameCulture"/> asks for it by <see cref="ValueForcedCultureLCIDOsDefault"/>.</summary>
        internal const string KeyForcedCultureLCID = "ForcedCultureLCID";

        /// <summary>The culture setting's value that asks for the forced culture.</summary>
        internal const string ValueForcedCultureLCIDOsDefault = "ForcedCulture";
    }
}
