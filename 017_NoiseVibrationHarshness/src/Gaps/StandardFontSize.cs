/// <summary>
/// The standard font sizes of the reports, in points (for <c>Velbebex.Common.Drawing.Fonts.StandardFont</c>).
/// </summary>
internal static class StandardFontSize
{
    public const float Small = 8.25f;

    public const float Normal = 9.75f;
}
