namespace MelnoZa.Common.Controls
{
    /// <summary>Fixed strings the table renderer draws.</summary>
    internal static class CommonStrings
    {
        /// <summary>Marks where a cell's text too wide for its column was shortened.</summary>
        internal const string doubleClickToAdd = "...";
    }
}
