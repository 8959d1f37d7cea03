using System.Drawing;

namespace Velbebex.Common.Drawing
{
    /// <summary>The standard fonts the program's reports and controls draw with.</summary>
    public static class Fonts
    {
        /// <summary>A new font of the standard family in <paramref name="size"/> points.</summary>
        public static Font StandardFont(float size, FontStyle style = FontStyle.Regular)
        {
            return new Font(SystemFonts.DefaultFont.FontFamily, size, style);
        }
    }
}
