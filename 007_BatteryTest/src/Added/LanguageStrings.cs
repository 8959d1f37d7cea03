/// <summary>
/// Messages of the battery test shown as they are.
/// </summary>
internal static class LanguageStrings
{
    public const string HCLangStr_026_StringValue = "The file could not be imported.";
}
