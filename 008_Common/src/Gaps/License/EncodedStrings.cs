namespace MelnoZa.Common.License
{
    /// <summary>
    /// The string table behind the licence prompt's preference key: the key read (20185) and the key
    /// written (20299) are the same "do not show again" preference.
    /// </summary>
    internal static class EncodedStrings
    {
        internal static string Get(int id)
        {
            switch (id)
            {
                case 20185:
                case 20299:
                    return Constants.DoNotShowNvhKeyRequestDialogWhenScopeIsNotLicensed;
                default:
                    throw new System.ArgumentOutOfRangeException(nameof(id), id, "Unknown string id.");
            }
        }
    }
}
