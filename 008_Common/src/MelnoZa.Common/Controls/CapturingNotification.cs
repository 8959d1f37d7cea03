/*
 * A status panel that paints a centered string over a filled, bordered background and can pulse
 * that background on a WinForms timer. Start and Stop set the capturing flag, switch between the
 * capturing and idle text, and start or stop the pulse unless an error is shown. ShowError swaps
 * in the error text and a gray-to-red color pair, and runs the timer on its own unless capturing.
 * Each tick moves pulseStep toward 0 or pulseSteps, reversing at either end, and blends the two
 * colors by pulseStep / pulseSteps. The ShowError setter and the tick handler both change the
 * pulse fields under syncLock.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MelnoZa.Common.Properties;

namespace MelnoZa.Common.Controls;

public class CapturingNotification : UserControl
{
    readonly FontEXDrawable fontDrawable;
    readonly System.Threading.Lock syncLock = new();
    readonly System.Windows.Forms.Timer pulseTimer = new();
    string displayString = string.Empty;
    bool fadingIn = true;
    int pulseStep;
    int pulseSteps;
    Color pulseColorHigh;
    Color pulseColorLow;
    bool capturing;
    bool showError;
    IContainer components;

    public CapturingNotification()
    {
        // User painting with double buffering keeps the Refresh on every tick from flickering.
        SetStyle(
            ControlStyles.UserPaint
            | ControlStyles.AllPaintingInWmPaint
            | ControlStyles.DoubleBuffer,
            true
        );
        InitializeComponent();
        fontDrawable = new FontEXDrawable(81);
        pulseTimer.Interval = 62;
        pulseTimer.Enabled = false;
        pulseTimer.Tick += PulseTimer_Tick;
        DisplayString = Resources.CapturingNotification_CapturingIdle_Idle;
        ShowError = false;
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public bool ShowError
    {
        set
        {
            // The setter returns early only when the value is unchanged and pulseSteps is set.
            // pulseSteps is 0 until the first assignment, so the constructor's ShowError = false
            // always runs the full setup.
            if (showError == value && pulseSteps != 0)
            {
                return;
            }

            using (syncLock.EnterScope())
            {
                showError = value;
                pulseStep = 0;
                fadingIn = true;
                if (!showError)
                {
                    pulseTimer.Interval = 62;
                    pulseColorHigh = Color.LimeGreen;
                    pulseColorLow = Color.Green;
                    // There are 119 steps up and 119 steps down at 62 ms each, so one green cycle
                    // lasts about 238 × 62 = 14756 ms.
                    pulseSteps = 119;
                    if (!capturing)
                    {
                        pulseTimer.Stop();
                        BackColor = Color.Gray;
                        Refresh();
                    }
                }
                else
                {
                    pulseTimer.Interval = 118;
                    pulseColorHigh = Color.Gray;
                    pulseColorLow = Color.Red;
                    // With one step the color flips on every tick. From step 0 the next tick
                    // reaches 1, giving ratio 1 and gray. The tick after that returns to 0, giving
                    // ratio 0 and red.
                    pulseSteps = 1;
                    if (!capturing)
                    {
                        pulseTimer.Start();
                    }
                }
            }
        }
    }

    [Browsable(true)]
    [Category("Appearance")]
    [DefaultValue("")]
    [Description("The string to display")]
    public string DisplayString
    {
        // While an error is shown, the getter returns the error resource. Text set by Start or
        // Stop is kept and reappears once the error clears.
        get => !showError ? displayString : Resources.CapturingNotification_DisplayString_Error;
        set
        {
            displayString = value;
            Refresh();
        }
    }

    public void Start()
    {
        capturing = true;
        displayString = Resources.CapturingNotification_Start_Capturing;
        if (!showError)
        {
            pulseTimer.Start();
        }

        Refresh();
    }

    public void Stop()
    {
        capturing = false;
        displayString = Resources.CapturingNotification_CapturingIdle_Idle;
        if (!showError)
        {
            pulseTimer.Stop();
        }

        BackColor = Color.Gray;
        Refresh();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        DrawBackground(e.Graphics);
        DrawText(e.Graphics);
    }

    void DrawBackground(Graphics graphics)
    {
        // The rectangle is one pixel smaller than the control, so the right and bottom border
        // lines stay inside the client area.
        var bounds = new Rectangle(0, 0, Width - 1, Height - 1);
        SolidBrush brush = new(BackColor);
        try
        {
            graphics.FillRectangle(brush, bounds);
        }
        finally
        {
            brush?.Dispose();
        }

        graphics.DrawRectangle(Pens.Black, bounds);
    }

    void DrawText(Graphics graphics)
    {
        float x;
        float textHeight;
        float y;
        Point location;
        var textWidth = fontDrawable.StringWidth(graphics, DisplayString);
        textHeight = fontDrawable.StringHeight(graphics, DisplayString);
        // For a 200-pixel-wide control and 80-pixel-wide text, x = 100 − 40 = 60.
        x = Width / 2f - textWidth / 2;
        y = Height / 2f - textHeight / 2;
        location = new Point((int)x, (int)y);
        fontDrawable.Draw(graphics, location, DisplayString);
    }

    void PulseTimer_Tick(object sender, EventArgs e)
    {
        using (syncLock.EnterScope())
        {
            pulseStep += fadingIn ? 1 : -1;
            // The direction flips on the tick that reaches a bound, and that bound's color is
            // still painted on that tick.
            if (pulseStep <= 0 || pulseStep >= pulseSteps)
            {
                fadingIn = !fadingIn;
            }

            var ratio = pulseStep / (float)pulseSteps;
            // The ratio stays between 0 and 1, so each channel lies between the two colors'
            // channels and fits in a byte. For example, green at ratio 0.5 between LimeGreen (255)
            // and Green (128) is 127.5 + 64 = 191.5, which truncates to 191.
            var red = (byte)(pulseColorHigh.R * ratio + pulseColorLow.R * (1 - ratio));
            var green = (byte)(pulseColorHigh.G * ratio + pulseColorLow.G * (1 - ratio));
            var blue = (byte)(pulseColorHigh.B * ratio + pulseColorLow.B * (1 - ratio));
            BackColor = Color.FromArgb(red, green, blue);
            Refresh();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (fontDrawable != null)
            {
                fontDrawable.Dispose();
            }

            if (pulseTimer != null)
            {
                pulseTimer.Dispose();
            }

            components?.Dispose();
        }

        base.Dispose(disposing);
    }

    void InitializeComponent()
    {
        components = new Container();
    }
}
