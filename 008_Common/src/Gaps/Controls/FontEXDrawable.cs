/*
 * Measures and draws text with its own copy of a font and with a solid brush. Null text counts as
 * an empty string. Dispose releases both the font copy and the brush.
 */
using System;
using System.Drawing;

namespace MelnoZa.Common.Controls
{
    /// <summary>A font and a brush that measure and draw text (the controls' painted captions).</summary>
    public sealed class FontEXDrawable : IDisposable
    {
        private readonly Font font;
        private readonly SolidBrush brush;

        public FontEXDrawable(float emSize) : this(emSize, FontStyle.Regular)
        {
        }

        public FontEXDrawable(float emSize, FontStyle style)
            : this(new Font(SystemFonts.DefaultFont.FontFamily, emSize, style), SystemColors.ControlText)
        {
        }

        public FontEXDrawable(Font font, Color color)
        {
            // A clone, so the caller can dispose its own font without affecting this one.
            this.font = (Font)font.Clone();
            brush = new SolidBrush(color);
        }

        public float StringWidth(Graphics graphics, string text)
        {
            return graphics.MeasureString(text ?? string.Empty, font).Width;
        }

        public float StringHeight(Graphics graphics, string text)
        {
            return graphics.MeasureString(text ?? string.Empty, font).Height;
        }

        public void Draw(Graphics graphics, Point location, string text)
        {
            // The location is the top-left corner of the drawn text.
            graphics.DrawString(text ?? string.Empty, font, brush, location);
        }

        public void Dispose()
        {
            font.Dispose();
            brush.Dispose();
        }
    }
}
