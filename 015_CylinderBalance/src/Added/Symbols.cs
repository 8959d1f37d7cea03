namespace QuavoRix
{
    /// <summary>
    /// Names that identify a plug-in in the files it saves.
    /// </summary>
    public static class Symbols
    {
        public static string QuotedSymbol(string name)
        {
            return string.Intern(name);
        }
    }
}
