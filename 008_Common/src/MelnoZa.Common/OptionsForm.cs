/*
 * Builds a fixed-border dialog that shows a list of Option objects, one per row, above a
 * right-aligned OK/Cancel button row. Each Option supplies its own optional caption label and
 * editing control. The constructor first creates the designer controls, then rebuilds the outer
 * table and the two-column options table, then fills the rows. AddRowIfNeeded and the stuffAdded
 * flag share the row count of tlpOptions, so ResetOptionsTable must run before AddOptionControls.
 * OnShown resizes the window to the table's preferred size plus padding.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using MelnoZa.Common.Options;
using MelnoZa.Common;
using MelnoZa.Common.Properties;
using Velbebex.Common;

namespace MelnoZa.Common;

public class OptionsForm : Form
{
    /// <summary>
    /// Caption labels indexed by table row, reallocated to the option count on every
    /// AddOptionControls call.
    /// </summary>
    private Label[] labelCaptions = [];
    /// <summary>
    /// False until row 0 of tlpOptions has been claimed, so the first option reuses the row
    /// ResetOptionsTable creates instead of adding a new one.
    /// </summary>
    private bool stuffAdded = false;

    [System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public List<Option> Options
    {
        get;
        private set;
    }

    public OptionsForm(string title, Option[] item)
    {
        // The check runs before any control is built; individual null elements are allowed and are
        // skipped when rows are added.
        ArgumentNullException.ThrowIfNull(item, nameof(item));

        InitializeComponent();
        LayoutMainPanel();
        ResetOptionsTable();
        this.Text = title;
        Icon = AppResources.GetIcon("MelnoZa48.ico");

        Size tlpPreferredSize = tlp.PreferredSize;
        tlp.Size = new(ClientSize.Width - Padding.Horizontal, ClientSize.Height - Padding.Vertical);
        this.Options = item.ToList();
        AddOptionControls(item);

        // Fits the client area to the measured table plus form padding; OnShown repeats this once
        // the window is displayed.
        ClientSize = new(tlpPreferredSize.Width + Padding.Horizontal, tlpPreferredSize.Height + Padding.Vertical);
    }

    /// <summary>
    /// Raises the <see cref="E:System.Windows.Forms.Form.Shown" /> event.
    /// </summary>
    /// <param name="e">A <see cref="T:System.EventArgs" /> that contains the event data.</param>
    protected override void OnShown(EventArgs e)
    {
        // Example: preferred size 300x200 with padding 10 on each side gives a client size of
        // 320x220.
        Size tlpPreferredSize = tlp.PreferredSize;
        ClientSize = new(tlpPreferredSize.Width + Padding.Horizontal, tlpPreferredSize.Height + Padding.Vertical);

        base.OnShown(e);
        // Stretches the outer table to fill the client area minus padding, so the percent-sized
        // column and filler row absorb any extra space.
        tlp.Size = new(ClientSize.Width - Padding.Horizontal, ClientSize.Height - Padding.Vertical);
    }

    private void LayoutMainPanel()
    {
        try
        {
            SuspendLayout();

            // Drops the designer placements and rebuilds the outer table as one column with two
            // auto-sized rows: options on top, buttons below.
            this.tlp.Controls.Clear();
            this.tlp.ColumnStyles.Clear();
            this.tlp.RowStyles.Clear();
            this.tlp.ColumnCount = 1;
            this.tlp.ColumnStyles.Add(new ColumnStyle());
            this.tlp.RowCount = 2;
            this.tlp.RowStyles.Add(new RowStyle());
            this.tlp.RowStyles.Add(new RowStyle());
            this.tlp.Controls.Add(this.tlpOptions, 0, 0);
            this.tlp.Controls.Add(this.flowLayoutPanel1, 0, 1);

            this.flowLayoutPanel1.Controls.Clear();
            // With right-to-left flow, Cancel (added first) sits at the right edge and OK appears
            // to its left.
            this.flowLayoutPanel1.FlowDirection = FlowDirection.RightToLeft;
            this.flowLayoutPanel1.Padding = new Padding(0, 3, 0, 0);

            this.btnCancel.AutoSize = true;
            // GrowOnly keeps the button at least 75x23 while still letting a longer caption widen
            // it.
            this.btnCancel.AutoSizeMode = AutoSizeMode.GrowOnly;
            this.btnCancel.Size = new Size(75, 23);
            this.flowLayoutPanel1.Controls.Add(this.btnCancel);

            this.btnOk.AutoSize = true;
            this.btnOk.AutoSizeMode = AutoSizeMode.GrowOnly;
            this.btnOk.Size = new Size(75, 23);
            this.flowLayoutPanel1.Controls.Add(this.btnOk);
        }
        finally
        {
            this.ResumeLayout();
        }
    }

    private void ResetOptionsTable()
    {
        try
        {
            SuspendLayout();

            this.tlpOptions.Controls.Clear();
            this.tlpOptions.ColumnStyles.Clear();
            this.tlpOptions.RowStyles.Clear();
            this.tlpOptions.ColumnCount = 2;
            // Column 0 auto-sizes to the widest caption, and column 1 takes all remaining width.
            this.tlpOptions.ColumnStyles.Add(new ColumnStyle());
            this.tlpOptions.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tlpOptions.RowCount = 1;
            this.tlpOptions.RowStyles.Add(new RowStyle());
            this.stuffAdded = false;
        }
        finally
        {
            // Resumes without an immediate layout, then forces a single layout pass.
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    /// <summary>
    /// Applies localized resources, then sets the button captions; Cancel gets DialogResult.Cancel
    /// so it closes the dialog without a handler.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionsForm));
        this.btnCancel = new System.Windows.Forms.Button();
        this.btnOk = new System.Windows.Forms.Button();
        this.tlp = new System.Windows.Forms.TableLayoutPanel();
        this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
        this.tlpOptions = new System.Windows.Forms.TableLayoutPanel();
        this.tlp.SuspendLayout();
        this.flowLayoutPanel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // btnCancel
        // 
        this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        resources.ApplyResources(this.btnCancel, "btnCancel");
        this.btnCancel.Name = "btnCancel";
        this.btnCancel.Text = Resources.Caption_Cancel;
        this.btnCancel.UseVisualStyleBackColor = true;
        // 
        // btnOk
        // 
        resources.ApplyResources(this.btnOk, "btnOk");
        this.btnOk.Name = "btnOk";
        this.btnOk.Text = Resources.Caption_Ok;
        this.btnOk.UseVisualStyleBackColor = true;
        this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
        // 
        // tlp
        // 
        resources.ApplyResources(this.tlp, "tlp");
        this.tlp.Controls.Add(this.flowLayoutPanel1, 0, 1);
        this.tlp.Controls.Add(this.tlpOptions, 0, 0);
        this.tlp.Name = "tlp";
        // 
        // flowLayoutPanel1
        // 
        resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
        this.flowLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
        this.flowLayoutPanel1.Controls.Add(this.btnCancel);
        this.flowLayoutPanel1.Controls.Add(this.btnOk);
        this.flowLayoutPanel1.Name = "flowLayoutPanel1";
        // 
        // tlpOptions
        // 
        resources.ApplyResources(this.tlpOptions, "tlpOptions");
        this.tlpOptions.Name = "tlpOptions";
        // 
        // OptionsForm
        // 
        resources.ApplyResources(this, "$this");
        this.Name = "OptionsForm";
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
        this.Controls.Add(this.tlp);
        this.tlp.ResumeLayout(false);
        this.flowLayoutPanel1.ResumeLayout(false);
        this.ResumeLayout(false);

        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.AutoScaleMode = AutoScaleMode.Font;
        this.tlp.PerformLayout();
    }

    private void AddOptionControls(Option[] options)
    {
        try
        {
            SuspendLayout();
            this.Options = [.. options];

            this.labelCaptions = new Label[this.Options.Count];

            for (int i = 0; i < Options.Count; i++)
            {
                // A row is reserved even for a null option, so that row stays empty.
                int row = AddRowIfNeeded();

                if (this.Options[i] is not null)
                {
                    this.labelCaptions[row] = Options[i].CreateLabel();
                    if (this.labelCaptions[row] is not null)
                    {
                        this.tlpOptions.Controls.Add(this.labelCaptions[row], 0, row);
                        this.tlpOptions.Controls.Add(this.Options[row].CreateControl(), 1, row);
                    }
                    else
                    {
                        Control co = this.Options[row].CreateControl();
                        this.tlpOptions.Controls.Add(co, 0, row);
                        // With no caption, the control spans both columns.
                        this.tlpOptions.SetColumnSpan(co, 2);
                    }
                    // Lets the option load its current value into the control it just created.
                    this.Options[row].UpdateControl();
                }
            }
            // Adds a final percent-sized filler row that takes spare height. Example: three
            // options use rows 0 to 2, and the filler row makes RowCount 4.
            this.tlpOptions.RowCount++;

            this.tlpOptions.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent));
        }
        finally
        {
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

    private int AddRowIfNeeded()
    {
        if (this.stuffAdded == false)
        {
            this.stuffAdded = true;
            // The first call reuses the row that ResetOptionsTable created.
            return 0;
        }
        else
        {
            this.tlpOptions.RowCount++;
            this.tlpOptions.RowStyles.Add(new RowStyle());
            // Returns the index of the row just appended.
            return this.tlpOptions.RowCount - 1;
        }
    }

    private void btnOk_Click(object sender, EventArgs e)
    {
        // Setting DialogResult before Close makes ShowDialog return OK.
        this.DialogResult = DialogResult.OK;
        this.Close();
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
#pragma warning disable RCS1046, RCS1047
    protected override void Dispose(bool disposing)
    {
        // The components container is released only on an explicit Dispose, not during
        // finalization.
        if (disposing)
        {
            if (this.components is not null)
            {
                this.components.Dispose();
            }
        }
        base.Dispose(disposing);
    }
#pragma warning restore RCS1046, RCS1047

    private System.ComponentModel.IContainer components;
    private Button btnCancel;
    private Button btnOk;
    private TableLayoutPanel tlp;
    private FlowLayoutPanel flowLayoutPanel1;
    private TableLayoutPanel tlpOptions;
}
