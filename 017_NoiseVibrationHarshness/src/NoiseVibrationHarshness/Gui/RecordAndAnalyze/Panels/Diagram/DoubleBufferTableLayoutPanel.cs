/*
 * Table layout panel that paints through an off-screen buffer and adds a fixed extended window
 * style bit when its window handle is created.
 */
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui.RecordAndAnalyze.Panels.Diagram;

/// <summary>TableLayoutPanel with double buffering</summary>
public sealed class DoubleBufferTableLayoutPanel : TableLayoutPanel
{
    private readonly bool composited = true;
    private int cp = -1;

    public DoubleBufferTableLayoutPanel()
    {
        SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        DoubleBuffered = true;
    }

    /// <inheritdoc />
    protected override CreateParams CreateParams
    {
        get
        {
            // The base extended style is cached on the first read, with -1 marking it as not yet
            // read.
            this.cp = this.cp == -1 ? base.CreateParams.ExStyle : this.cp;
            CreateParams cps = base.CreateParams;
            if (this.composited)
            {
                cps.ExStyle |= 0x04000000;
            }
            else
            {
                cps.ExStyle = this.cp;
            }
            return cps;
        }
    }
}
