using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace MelnoZa.Common.Controls
{
    /// <summary>
    /// Object Used for 2Frequency graph
    /// </summary>
    public record GraphLineStyle(Color Color, DashStyle DashStyle, float LineWidthIn2dFrequencyGraph) { }
}
