/*
 * Attaches a heading and body text to tool strip items or controls, and shows them in a
 * custom-painted popup after the mouse hovers. Each registered component has its MouseHover and
 * MouseLeave events wired up. A hover records the component in `current` and starts `showTimer`.
 * When the timer ticks, the tip opens in a `ToolStripDropDown` that hosts a `TipPanel`, provided
 * the cursor is still inside. For controls, `leaveTimer` then polls the cursor and hides the tip
 * once it leaves. `Show` can instead supply one-off content and a position, which override the
 * dictionary entry for the next display.
 */
namespace MelnoZa.Common.Controls.ToolTip;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// These two extender properties map to the GetTooltip/SetTooltip and
/// GetTooltipHeading/SetTooltipHeading pairs below, so the designer shows them on every component
/// that `CanExtend` accepts.
/// </summary>
[ProvideProperty("Tooltip", typeof(System.ComponentModel.Component))]
[ProvideProperty("TooltipHeading", typeof(System.ComponentModel.Component))]
[ToolboxItemFilter("System.Windows.Forms")]
[global::System.Drawing.ToolboxBitmap(typeof(System.Windows.Forms.ToolTip))]
public class ToolTip : Component, IExtenderProvider
{
    // Nested Types
    private record TipContent(string Heading, string Text);

    /// <summary>
    /// The popup's content: a bold heading label above a body label, drawn over a frame image that
    /// `DrawFrame` stretches to the panel size.
    /// </summary>
    private class TipPanel : UserControl
    {
        // Data Fields
        private static readonly Image frameImage = MelnoZa.Common.Properties.Resources.tooltip;

        private System.ComponentModel.IContainer components;
        private Label headingLabel;
        private Label bodyLabel;

        // Constructors
        public TipPanel()
        {
            this.AutoScaleDimensions = new SizeF(96f, 96f);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.SetStyle(ControlStyles.Selectable, true);
            this.InitializeComponent();
            // The labels are transparent so the painted frame shows behind the text, and
            // BorderStyle None replaces the FixedSingle border set in `InitializeComponent`, so
            // the frame image alone forms the border.
            this.bodyLabel.BackColor = Color.Transparent;
            this.headingLabel.BackColor = Color.Transparent;
            this.BorderStyle = BorderStyle.None;
            this.headingLabel.ForeColor = Color.FromArgb(0x3B, 0x2A, 0x32);
        }

        // Properties
        public string Heading
        {
            get
            {
                return this.headingLabel.Text;
            }
            set
            {
                this.headingLabel.Text = value;
            }
        }

        public string Body
        {
            get
            {
                return this.bodyLabel.Text;
            }
            set
            {
                this.bodyLabel.Text = value;
            }
        }

        // Methods
        public static void DrawFrame(Graphics graphics, Rectangle target, Rectangle source, Image image, int left, int top, int right, int bottom)
        {
            // This is a nine-slice draw: the four corners are copied at their fixed size, and each
            // corner is drawn only when both of its margins are positive.
            if (left > 0 && top > 0)
            {
                Rectangle dest = new Rectangle(target.Left, target.Top, left, top);
                Rectangle src = new Rectangle(source.Left, source.Top, left, top);
                graphics.DrawImage(image, dest, src, GraphicsUnit.Pixel);
            }
            if (top > 0 && right > 0)
            {
                Rectangle dest = new Rectangle(target.Right - right, target.Top, right, top);
                Rectangle src = new Rectangle(source.Right - right, source.Top, right, top);
                graphics.DrawImage(image, dest, src, GraphicsUnit.Pixel);
            }
            if (bottom > 0 && left > 0)
            {
                Rectangle dest = new Rectangle(target.Left, target.Bottom - bottom, left, bottom);
                Rectangle src = new Rectangle(source.Left, source.Bottom - bottom, left, bottom);
                graphics.DrawImage(image, dest, src, GraphicsUnit.Pixel);
            }
            if (bottom > 0 && right > 0)
            {
                Rectangle dest = new Rectangle(target.Right - right, target.Bottom - bottom, right, bottom);
                Rectangle src = new Rectangle(source.Right - right, source.Bottom - bottom, right, bottom);
                graphics.DrawImage(image, dest, src, GraphicsUnit.Pixel);
            }
            // The side edges stretch vertically only. With a 176x55 target, a 20x20 source and
            // 3-pixel margins, the left edge maps a 3x14 source strip onto a 3x49 strip.
            int topAndBottom = top + bottom;
            if (left > 0)
            {
                Rectangle dest = new Rectangle(target.Left, target.Top + top, left, target.Height - topAndBottom);
                Rectangle src = new Rectangle(source.Left, source.Top + top, left, source.Height - topAndBottom);
                graphics.DrawImage(image, dest, src, GraphicsUnit.Pixel);
            }
            if (right > 0)
            {
                Rectangle dest = new Rectangle(target.Right - right, target.Top + top, right, target.Height - topAndBottom);
                Rectangle src = new Rectangle(source.Right - right, source.Top + top, right, source.Height - topAndBottom);
                graphics.DrawImage(image, dest, src, GraphicsUnit.Pixel);
            }
            int leftAndRight = left + right;
            if (top > 0)
            {
                Rectangle dest = new Rectangle(target.Left + left, target.Top, target.Width - leftAndRight, top);
                Rectangle src = new Rectangle(source.Left + left, source.Top, source.Width - leftAndRight, top);
                graphics.DrawImage(image, dest, src, GraphicsUnit.Pixel);
            }
            if (bottom > 0)
            {
                Rectangle dest = new Rectangle(target.Left + left, target.Bottom - bottom, target.Width - leftAndRight, bottom);
                Rectangle src = new Rectangle(source.Left + left, source.Bottom - bottom, source.Width - leftAndRight, bottom);
                graphics.DrawImage(image, dest, src, GraphicsUnit.Pixel);
            }
            // The centre is always drawn, stretched in both directions. In the example above,
            // 14x14 source pixels fill 170x49.
            Rectangle dest2 = new Rectangle(target.Left + left, target.Top + top, target.Width - leftAndRight, target.Height - topAndBottom);
            Rectangle src2 = new Rectangle(source.Left + left, source.Top + top, source.Width - leftAndRight, source.Height - topAndBottom);
            graphics.DrawImage(image, dest2, src2, GraphicsUnit.Pixel);
        }

        /// <summary>
        /// Returns the size the panel needs for the current label texts; `ShowTip` assigns this
        /// size to the panel before opening the drop-down.
        /// </summary>
        public Size MeasureContent()
        {
            // The body is stacked directly under the heading, so a heading that wraps taller
            // pushes the body down.
            this.bodyLabel.Top = this.headingLabel.Bottom;
            if (string.IsNullOrEmpty(this.headingLabel.Text))
            {
                this.headingLabel.Size = Size.Empty;
                // With no heading, the heading label is collapsed and the body moves up to y=3, so
                // there is no empty gap at the top.
                this.bodyLabel.Top = 3;
            }
            // Width is the farther right edge plus 4 pixels. For example, a heading ending at 95
            // and a body ending at 156 give 160. The body's MaximumSize width of 159 makes long
            // text wrap rather than widen the panel.
            return new Size(Math.Max(this.headingLabel.Right, this.bodyLabel.Right) + 4, this.bodyLabel.Bottom);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // A margin of 3 on every side means the frame image's outer 3 pixels form the
            // unstretched border.
            DrawFrame(e.Graphics, base.Bounds, new Rectangle(Point.Empty, frameImage.Size), frameImage, 3, 3, 3, 3);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.headingLabel = new Label();
            this.bodyLabel = new Label();
            this.SuspendLayout();
            this.headingLabel.AutoSize = true;
            this.headingLabel.Font = new Font("微软雅黑", 10.5f, FontStyle.Bold, GraphicsUnit.Point, (byte)0);
            this.headingLabel.Location = new Point(3, 4);
            this.headingLabel.Name = "headingLabel";
            this.headingLabel.Size = new Size(92, 20);
            this.headingLabel.TabIndex = 0;
            this.headingLabel.Text = "headingLabel";
            this.bodyLabel.AutoSize = true;
            this.bodyLabel.Font = new Font("微软雅黑", 10.5f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
            this.bodyLabel.Location = new Point(6, 32);
            this.bodyLabel.MaximumSize = new Size(159, 0);
            this.bodyLabel.Name = "bodyLabel";
            this.bodyLabel.Size = new Size(68, 20);
            this.bodyLabel.TabIndex = 1;
            this.bodyLabel.Text = "bodyLabel";
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.None;
            this.AutoValidate = AutoValidate.Disable;
            this.BackColor = SystemColors.Info;
            this.BackgroundImageLayout = ImageLayout.None;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.CausesValidation = false;
            this.Controls.Add(this.bodyLabel);
            this.Controls.Add(this.headingLabel);
            this.ForeColor = SystemColors.InfoText;
            this.Name = "chTooltip";
            this.Size = new Size(176, 55);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    // Data Fields
    private readonly Dictionary<Component, TipContent> tips;
    /// <summary>
    /// This popup holds the panel through a ToolStripControlHost, and it is reused for every tip.
    /// </summary>
    private readonly ToolStripDropDown dropDown;
    private readonly TipPanel panel;
    private readonly System.Windows.Forms.Timer leaveTimer;
    private readonly System.Windows.Forms.Timer showTimer;
    /// <summary>
    /// The window, in milliseconds, after a close during which a new hover keeps the shorter
    /// interval left on `showTimer` instead of resetting to InitialDelay.
    /// </summary>
    private readonly int reshowWindow;

    /// <summary>
    /// This is the component the mouse is hovering over, whose tip is pending or shown; null means
    /// there is nothing to show.
    /// </summary>
    private Component current;
    /// <summary>
    /// This holds when the drop-down last closed, and it is compared with `reshowWindow` in
    /// `OnMouseHover`.
    /// </summary>
    private System.DateTime lastClosed;
    /// <summary>
    /// These hold content and a client-coordinate location supplied by `Show`, and they take
    /// precedence over the dictionary in `ShowTip`. Each hover and each `Hide` clears them.
    /// </summary>
    private TipContent pendingContent;
    private Point pendingLocation;
    /// <summary>
    /// This is the control that `Show` subscribed to directly, so that `Hide` can detach those
    /// handlers again.
    /// </summary>
    private Control shownControl;
    private bool disposed;
    private int initialDelay;
    private int reshowDelay;
    private bool active;

    // Constructors
    public ToolTip()
    {
        this.reshowWindow = 2000;
        this.initialDelay = 2000;
        this.reshowDelay = 200;
        this.tips = new Dictionary<Component, TipContent>();
        this.panel = new TipPanel();
        this.dropDown = new ToolStripDropDown();
        // The panel is wrapped in a host item so a ToolStripDropDown can pop it up, and the zero
        // padding and margins below leave no gap around the panel.
        ToolStripControlHost host = new ToolStripControlHost(this.panel, "tooltipHost");
        this.dropDown.Padding = new Padding(0);
        host.Padding = new Padding(0);
        this.dropDown.Margin = host.Margin = new Padding(0);
        host.AutoSize = false;
        this.dropDown.AutoSize = true;
        this.panel.AutoSize = false;
        this.dropDown.Items.Add(host);
        // Closing the drop-down, by any route, records the time and stops both timers.
        this.dropDown.Closed += this.OnDropDownClosed;
        // Starting at MinValue makes the first hover fall outside the reshow window, so it waits
        // the full InitialDelay.
        this.lastClosed = DateTime.MinValue;
        this.leaveTimer = new System.Windows.Forms.Timer();
        this.leaveTimer.Tick += this.OnLeaveTimerTick;
        this.leaveTimer.Interval = 50;
        // The first show waits InitialDelay. After a tip is shown, `ShowTip` switches the interval
        // to ReshowDelay.
        this.showTimer = new System.Windows.Forms.Timer() { Interval = this.InitialDelay };
        this.showTimer.Tick += this.OnShowTimerTick;
    }

    // Properties
    [DefaultValue(2000)]
    public int InitialDelay
    {
        get
        {
            return this.initialDelay;
        }
        set
        {
            this.initialDelay = value;
        }
    }

    [DefaultValue(200)]
    public int ReshowDelay
    {
        get
        {
            return this.reshowDelay;
        }
        set
        {
            this.reshowDelay = value;
        }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool Active
    {
        get
        {
            return this.active;
        }
        set
        {
            this.active = value;
        }
    }

    // IExtenderProvider/IExtenderProvider
    public bool CanExtend(object extendee)
    {
        // Only ToolStripItems receive the designer properties, but `SetValues` also accepts
        // Controls when called from code.
        return extendee is ToolStripItem;
    }

    // Methods
    [DisplayName("Tooltip Text")]
    [Category("Behavior")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Localizable(true)]
    public string GetTooltip(Component control)
    {
        TipContent content;
        if (!this.tips.TryGetValue(control, out content))
        {
            return null;
        }
        return content.Text;
    }

    /// <summary>
    /// Keeps the existing heading, so setting only the text does not erase it. Clearing the text
    /// removes the entry only if the heading is empty too.
    /// </summary>
    public void SetTooltip(Component component, string tooltip)
    {
        string head = string.Empty;
        if (this.tips.TryGetValue(component, out TipContent content))
        {
            head = content.Heading;
        }
        this.SetValues(component, head, tooltip);
    }

    [DisplayName("Tooltip Heading")]
    [Category("Behavior")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Localizable(true)]
    public string GetTooltipHeading(Component control)
    {
        TipContent content;
        if (!this.tips.TryGetValue(control, out content))
        {
            return null;
        }
        return content.Heading;
    }

    /// <summary>
    /// Mirrors `SetTooltip`: keeps the existing text and replaces only the heading.
    /// </summary>
    public void SetTooltipHeading(Component component, string head)
    {
        string tooltip = string.Empty;
        if (this.tips.TryGetValue(component, out TipContent content))
        {
            tooltip = content.Text;
        }
        this.SetValues(component, head, tooltip);
    }

    /// <summary>
    /// Registers, updates or removes a component's tip, and keeps the hover handlers attached
    /// exactly while an entry exists.
    /// </summary>
    public void SetValues(Component component, string head, string tooltip)
    {
        ToolStripItem item = component as ToolStripItem;
        Control control = component as Control;
        // Both values empty means removal: the entry is dropped and the handlers detached.
        if (string.IsNullOrEmpty(head) && string.IsNullOrEmpty(tooltip))
        {
            this.tips.Remove(component);
            if (item != null)
            {
                item.MouseHover -= this.OnMouseHover;
                item.MouseLeave -= this.OnMouseLeave;
            }
            else if (control != null)
            {
                control.MouseHover -= this.OnMouseHover;
                control.MouseLeave -= this.OnMouseLeave;
            }
        }
        else
        {
            // Handlers are attached only on first registration, so updating an existing entry
            // never subscribes them twice.
            if (!this.tips.ContainsKey(component))
            {
                if (item != null)
                {
                    // This turns off the item's own ToolStrip tooltip, so the built-in one does
                    // not appear alongside this popup.
                    item.AutoToolTip = false;
                    item.MouseHover += this.OnMouseHover;
                    item.MouseLeave += this.OnMouseLeave;
                    item.ToolTipText = string.Empty;
                }
                else if (control != null)
                {
                    control.MouseHover += this.OnMouseHover;
                    control.MouseLeave += this.OnMouseLeave;
                }
            }
            this.tips[component] = new TipContent(head, tooltip);
        }
    }

    /// <summary>
    /// Clears the hover target and closes the popup. The close runs `OnDropDownClosed`, which stops
    /// the timers. Any control that `Show` attached to is also detached.
    /// </summary>
    public void Hide()
    {
        this.current = null;
        this.dropDown.Close();
        if (this.shownControl != null)
        {
            this.shownControl.MouseHover -= this.OnMouseHover;
            this.shownControl.MouseLeave -= this.OnMouseLeave;
            this.shownControl = null;
        }
        this.pendingContent = null;
        this.pendingLocation = Point.Empty;
    }

    /// <summary>
    /// Shows a tip for an arbitrary control, with the content and position given here instead of a
    /// dictionary entry. It still waits for `showTimer`, like a normal hover.
    /// </summary>
    public void Show(string head, string text, Control control, Point location)
    {
        if (!ReferenceEquals(control, this.shownControl))
        {
            this.Hide();
            this.shownControl = control;
            this.shownControl.MouseHover += this.OnMouseHover;
            this.shownControl.MouseLeave += this.OnMouseLeave;
        }
        // `OnMouseHover` clears the pending fields, so they must be assigned after this call, or
        // the content would be lost.
        this.OnMouseHover(control, EventArgs.Empty);
        this.pendingContent = new TipContent(head, text);
        this.pendingLocation = location;
    }

    /// <summary>
    /// The `disposed` flag ensures the owned drop-down, panel and timers are disposed at most once.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!this.disposed)
        {
            if (disposing)
            {
                this.dropDown.Dispose();
                this.panel.Dispose();
                this.leaveTimer.Dispose();
                this.showTimer.Dispose();
            }
            this.disposed = true;
        }
        base.Dispose(disposing);
    }

    private void OnDropDownClosed(object sender, ToolStripDropDownClosedEventArgs e)
    {
        this.current = null;
        // This timestamp starts the reshow window: a hover within `reshowWindow` ms keeps the
        // short ReshowDelay interval.
        this.lastClosed = DateTime.Now;
        this.showTimer.Stop();
        this.leaveTimer.Stop();
    }

    /// <summary>
    /// Shows the tip only if a target is still set, the popup is not already open, and the cursor
    /// is still inside the target control. For a plain ToolStripItem there is no control to test,
    /// so the check passes.
    /// </summary>
    private void OnShowTimerTick(object sender, EventArgs e)
    {
        this.showTimer.Stop();
        if (this.current == null)
        {
            return;
        }
        bool cursorInside = true;
        Control control = this.current as Control;
        ToolStripControlHost host = this.current as ToolStripControlHost;
        if (host != null)
        {
            control = host.Control;
        }
        if (control != null)
        {
            Point point = control.PointToClient(Cursor.Position);
            cursorInside &= control.ClientRectangle.Contains(point);
        }
        if (!this.dropDown.Visible && cursorInside)
        {
            this.ShowTip();
        }
    }

    /// <summary>
    /// Runs every 50 ms while a tip for a control is open. It hides the tip once the cursor is
    /// outside the control's client area, and it stops itself if there is no control to test.
    /// </summary>
    private void OnLeaveTimerTick(object sender, EventArgs e)
    {
        Control control = this.current as Control;
        ToolStripControlHost host = this.current as ToolStripControlHost;
        if (host != null)
        {
            control = host.Control;
        }
        if (control == null)
        {
            this.leaveTimer.Stop();
            return;
        }
        Point point = control.PointToClient(Cursor.Position);
        if (!control.ClientRectangle.Contains(point))
        {
            this.leaveTimer.Stop();
            this.Hide();
        }
    }

    private void OnMouseLeave(object sender, EventArgs e)
    {
        this.Hide();
    }

    /// <summary>
    /// Starts, or restarts, the show delay for the hovered component. If the same component's tip
    /// is already visible, it leaves the tip open.
    /// </summary>
    private void OnMouseHover(object sender, EventArgs e)
    {
        this.pendingContent = null;
        this.pendingLocation = Point.Empty;
        if (this.dropDown.Visible && ReferenceEquals(this.current, sender))
        {
            return;
        }
        this.current = null;
        this.showTimer.Stop();
        this.current = (Component)sender;
        // If the last close was more than 2000 ms ago, the interval resets to InitialDelay.
        // Otherwise it keeps the previous value: after a shown tip, that is ReshowDelay. For
        // example, a hover 1.5 s after a close waits 200 ms, and one after 3 s waits 2000 ms.
        if ((DateTime.Now - this.lastClosed) > TimeSpan.FromMilliseconds(this.reshowWindow))
        {
            this.showTimer.Interval = this.InitialDelay;
        }
        this.showTimer.Start();
    }

    /// <summary>
    /// Fills and sizes the panel, then opens the drop-down next to the cursor. It uses pending
    /// content first, then the dictionary entry; if neither exists, nothing is shown.
    /// </summary>
    private void ShowTip()
    {
        this.showTimer.Stop();
        TipContent content = this.pendingContent;
        if (this.current != null && (content != null || this.tips.TryGetValue(this.current, out content)))
        {
            Control control = this.current as Control;
            ToolStripItem item = this.current as ToolStripItem;
            ToolStripControlHost host = item as ToolStripControlHost;
            if (host != null)
            {
                control = host.Control;
            }
            this.panel.Heading = content.Heading;
            this.panel.Body = content.Text;
            this.panel.Size = this.panel.MeasureContent();
            if (control != null)
            {
                // Without a location from `Show`, the tip is placed in control coordinates: at the
                // cursor's x, and one control-height below the cursor's y.
                if (this.pendingLocation.IsEmpty)
                {
                    Point position = Control.MousePosition;
                    Point point = control.PointToScreen(Point.Empty);
                    Point client = control.PointToClient(position);
                    int x = client.X;
                    Rectangle workingArea = Screen.FromPoint(position).WorkingArea;
                    int y = client.Y + control.Height;
                    // If the tip would run past the bottom of the working area, it is moved above
                    // the control, with its bottom edge 1 pixel over the control's top.
                    if ((y + this.dropDown.Height + point.Y + 1) > workingArea.Bottom)
                    {
                        y = -this.dropDown.Height - 1;
                    }
                    // The tip is clamped 3 pixels inside the right edge. For example, with the
                    // right edge at 1920, the control at screen x 1800 and a 180-wide tip, the
                    // overflow check gives 2033 > 1920, so x becomes -63 and the tip's right edge
                    // lands at 1917.
                    if ((x + this.dropDown.Width + point.X + 3) > workingArea.Right)
                    {
                        x = workingArea.Right - this.dropDown.Width - point.X - 3;
                    }
                    this.dropDown.Show(control, x, y);
                }
                else
                {
                    this.dropDown.Show(control, this.pendingLocation);
                }
                // Only control tips start leave polling; plain items rely on their MouseLeave
                // event to hide.
                this.leaveTimer.Start();
            }
            else if (item != null)
            {
                ToolStrip owner = item.Owner;
                if (owner != null)
                {
                    // The cursor's offset inside the item is added to the item's screen position,
                    // so the tip opens at the cursor, one item-height lower. For example, bounds
                    // (40,2,60,22) and a cursor at (55,10) give an offset of (15,8); with the item
                    // at screen (500,300), the tip opens at (515,330).
                    Point client = owner.PointToClient(Control.MousePosition);
                    client.X -= item.Bounds.Left;
                    client.Y -= item.Bounds.Top;
                    Point location = owner.PointToScreen(item.Bounds.Location);
                    this.dropDown.Show(location.X + client.X, location.Y + item.Bounds.Height + client.Y);
                }
                else
                {
                    this.dropDown.Show();
                }
            }
            // Later hovers inside the reshow window will now wait only ReshowDelay.
            this.showTimer.Interval = this.ReshowDelay;
        }
    }
}
