/*
 * A TableLayoutPanel that paints through double buffering to cut flicker, setting both
 * control-level buffering and an extra extended window style in the parameters used when its
 * handle is created.
 */
using System.Windows.Forms;



namespace NoiseVibrationHarshness.Gui.Diagram;

public sealed class DoubleBufferTableLayoutPanel : TableLayoutPanel
{
    private readonly bool _doubleBuffered;
    private int _oldExStyle = -1;


    public DoubleBufferTableLayoutPanel()
    {
        _doubleBuffered = true;
        _oldExStyle = -1;

        SetStyle(ControlStyles.AllPaintingInWmPaint, true);
        DoubleBuffered = true;
    }

    protected override CreateParams CreateParams
    {
        get
        {
            // The unmodified base ExStyle is captured once, on first read, so the non-buffered
            // branch can return it.
            if (_oldExStyle == -1)
            {
                _oldExStyle = base.CreateParams.ExStyle;
            }

            var p = base.CreateParams;
            if (_doubleBuffered)
            {
                p.ExStyle |= 0x02000000;
            }
            else
            {
                p.ExStyle = _oldExStyle;
            }

            return p;
        }
    }
}
